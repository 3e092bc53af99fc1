// Stands in for the company's account service (api/v1/account): SMS sign-in, tokens, e-mail accounts and the profile.
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace FenleNor.Server
{
    static class AccountRoutes
    {
        const string P = "/api/v1/account";

        public static void Map(StandInServer s)
        {
            // SMS sign-in starts here. With spaces removed, the number must have at least six
            // characters and be all digits once leading plus signs are dropped, so "+44 7700
            // 900123" passes as "+447700900123". A number not seen before gets a new user, so this
            // step also signs up.
            s.Map("POST", P + "/app/login", false, x =>
            {
                var number = (x.BodyString("number") ?? "").Replace(" ", "");
                if (number.Length < 6 || !number.TrimStart('+').All(char.IsDigit))
                {
                    throw new ApiError(400, "Please enter a valid mobile number");
                }
                if (!x.S.Users.Values.Any(u => u.Phone == number))
                {
                    var user = new UserRec { Id = Guid.NewGuid().ToString(), Phone = number };
                    x.S.Users[user.Id] = user;
                    x.Log($"New account {user.Id} for {number}");
                }
                // Next(0, 1000000) gives 0 to 999999, and the format pads to six digits, so 4821
                // becomes "004821". Storing it under the number replaces any earlier code, so only
                // the latest code sent will confirm. The code goes to x.Log rather than to a
                // phone.
                var code = x.S.Rng.Next(0, 1000000).ToString("000000");
                x.S.SmsCodes[number] = code;
                x.Log($"SMS to {number}: {code}");
                return new { username = number };
            });

            s.Map("POST", P + "/app/login/confirm", false, x =>
            {
                var number = (x.BodyString("username") ?? "").Replace(" ", "");
                // Spaces are removed from the number as in the first step, so it finds the same
                // key. The typed code is trimmed before the exact string comparison.
                if (!x.S.SmsCodes.TryGetValue(number, out var code) || code != (x.BodyString("verificationCode") ?? "").Trim())
                {
                    throw new ApiError(400, "That code is not right. Please check the SMS or send a new code.");
                }
                // Removing the code makes it single-use. First expects the user that the first
                // step created for this number before it stored the code.
                x.S.SmsCodes.Remove(number);
                return Issue(x, x.S.Users.Values.First(u => u.Phone == number));
            });

            s.Map("POST", P + "/refresh", false, x =>
            {
                var token = x.BodyString("refreshToken") ?? "";
                // A refresh token that is unknown or past its 30-day expiry gets 401. A valid one
                // is removed before a new pair is issued, so each refresh token works once; the
                // access token issued with it is left as it was.
                if (!x.S.Refresh.TryGetValue(token, out var t) || t.Expires < DateTime.UtcNow)
                {
                    throw new ApiError(401, "The session has ended. Please sign in again.");
                }
                x.S.Refresh.Remove(token);
                return Issue(x, x.S.Users[t.UserId]);
            });

            s.Map("POST", P + "/login", false, x =>
            {
                var name = x.BodyString("username") ?? x.BodyString("email");
                // The Phone != null test stops a request with no name at all from matching a user
                // whose phone is also null. Names are matched against e-mail addresses first, then
                // phone numbers.
                var user = x.S.UserByEmail(name) ?? x.S.Users.Values.FirstOrDefault(u => u.Phone != null && u.Phone == name);
                // A user with no password, such as one made only through SMS sign-in, cannot sign
                // in here.
                if (user == null || user.Password == null || user.Password != x.BodyString("password"))
                {
                    throw new ApiError(400, "The e-mail address or password is not right");
                }
                return Issue(x, user);
            });

            s.Map("POST", P + "/register", false, x =>
            {
                var email = x.BodyString("email")?.Trim();
                var password = x.BodyString("password");
                if (string.IsNullOrEmpty(email) || !email.Contains('@') || string.IsNullOrEmpty(password))
                {
                    throw new ApiError(400, "An e-mail address and a password are needed");
                }
                var user = x.S.UserByEmail(email);
                // An existing record with no password is taken over, for example an SMS user who
                // later set this address through the profile. The password and names are added to
                // that record instead of making a second account.
                if (user != null && user.Password != null)
                {
                    throw new ApiError(400, "An account already uses that e-mail address");
                }
                user ??= new UserRec { Id = Guid.NewGuid().ToString(), Email = email };
                user.Password = password;
                user.FirstName = x.BodyString("firstName") ?? user.FirstName;
                user.LastName = x.BodyString("lastName") ?? user.LastName;
                // Only the strings "true" and "True" count as accepting the terms; the date is
                // stored in UTC.
                if (x.BodyString("terms") == "true" || x.BodyString("terms") == "True")
                {
                    user.TermsDate = DateTime.UtcNow;
                }
                x.S.Users[user.Id] = user;
                x.Log($"Registered {email} as {user.Id}");
                return Issue(x, user);
            });

            s.Map("POST", P + "/register/extradetails", true, x =>
            {
                // The whole body is stored as the user's extra details, replacing whatever was
                // stored before; nothing in it is checked.
                x.User.ExtraDetails = x.Body.Clone();
                x.Log($"Extra details for {x.User.Id}: {x.Body}");
                return null;
            });

            s.Map("POST", P + "/loginMSAL", false, x =>
            {
                if (string.IsNullOrEmpty(x.BodyString("token")))
                {
                    throw new ApiError(400, "Microsoft sign-in did not return a token");
                }
                // The token's content is never checked: any non-empty token signs in as the first
                // seeded user, looked up in Users by its seed id.
                return Issue(x, x.S.Users[x.S.Seed.Users[0].Id]);
            });

            s.Map("POST", P + "/forgot-password", false, x =>
            {
                var user = x.S.UserByEmail(x.BodyString("email"));
                // An unknown address gets the same empty answer as a known one; only the log shows
                // the difference.
                if (user == null)
                {
                    x.Log($"Password reset asked for unknown address {x.BodyString("email")}");
                    return null;
                }
                var guid = Guid.NewGuid().ToString("N");
                x.S.Resets[guid] = user.Id;
                // Format "N" gives 32 hex digits without hyphens. The link, built from x.Base, is
                // written to the log rather than mailed, and the reset step needs both its id and
                // guid.
                x.Log($"E-mail to {user.Email}: reset your password at {x.Base}app/reset-password?id={user.Id}&guid={guid}");
                return null;
            });

            s.Map("POST", P + "/reset-password", false, x =>
            {
                var guid = x.BodyString("guid") ?? "";
                // The guid must exist and must map to the same user id as the id sent with it, and
                // a non-empty new password is needed. Removing the guid afterwards makes the link
                // single-use.
                if (!x.S.Resets.TryGetValue(guid, out var userId) || userId != x.BodyString("id") || string.IsNullOrEmpty(x.BodyString("newPassword")))
                {
                    throw new ApiError(400, "This reset link is not valid any more");
                }
                x.S.Resets.Remove(guid);
                x.S.Users[userId].Password = x.BodyString("newPassword");
                return null;
            });

            s.Map("GET", P, true, x => User(x, x.User));

            s.Map("PATCH", P, true, x =>
            {
                var u = x.User;
                u.FirstName = x.BodyString("firstName") ?? u.FirstName;
                u.LastName = x.BodyString("lastName") ?? u.LastName;
                var email = x.BodyString("email");
                // The new address is compared with the current one ignoring case, so changing only
                // its case changes nothing. A different address already held by any user gets 400.
                // Fields missing from the body keep their values.
                if (!string.IsNullOrEmpty(email) && !string.Equals(email, u.Email, StringComparison.OrdinalIgnoreCase))
                {
                    if (x.S.UserByEmail(email) != null)
                    {
                        throw new ApiError(400, "An account already uses that e-mail address");
                    }
                    u.Email = email.Trim();
                }
                // A missing or unparsable date of birth leaves the stored one unchanged.
                if (DateTime.TryParse(x.BodyString("dateOfBirth"), out var dob))
                {
                    u.DateOfBirth = dob;
                }
                var image = x.BodyString("image");
                if (!string.IsNullOrEmpty(image))
                {
                    try
                    {
                        // A data URL is accepted by dropping everything up to the first comma, so
                        // "data:image/jpeg;base64,/9j/..." decodes from "/9j/...". Bad base64
                        // becomes a 400. The Image path set next is the one the images route below
                        // answers with this photo.
                        u.Photo = Convert.FromBase64String(image.Contains(',') ? image.Substring(image.IndexOf(',') + 1) : image);
                        u.Image = $"~/images/users/{u.Id}.jpg";
                    }
                    catch (FormatException)
                    {
                        throw new ApiError(400, "The photo could not be read");
                    }
                }
                return User(x, u);
            });

            s.Map("POST", P + "/change-password", true, x =>
            {
                // Failures here come back as success false with messages, not as an error status.
                // A user with no password yet skips the old-password check, so an SMS-only user
                // can set a first one.
                if (x.User.Password != null && x.User.Password != x.BodyString("oldPassword"))
                {
                    return new { success = false, messages = new[] { "The current password is not right" } };
                }
                if (string.IsNullOrEmpty(x.BodyString("newPassword")))
                {
                    return new { success = false, messages = new[] { "Please enter a new password" } };
                }
                x.User.Password = x.BodyString("newPassword");
                return new { success = true, messages = new[] { "Password changed" } };
            });

            s.Map("GET", "/images/{**path}", false, x =>
            {
                var path = x.Route("path");
                // Only "users/{id}.jpg" for a user who has uploaded a photo serves that photo as
                // JPEG. Every other path after /images/ gets the Pixel bytes as PNG.
                var user = x.S.Users.Values.FirstOrDefault(u => u.Photo != null && path == $"users/{u.Id}.jpg");
                return user != null ? Results.Bytes(user.Photo, "image/jpeg") : Results.Bytes(Pixel, "image/png");
            });
        }

        /// <summary>
        /// Fallback body for image paths that match no stored photo.
        /// </summary>
        static readonly byte[] Pixel = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        /// <summary>A new access token (1 hour) and refresh token for the user.</summary>
        static object Issue(Ctx x, UserRec user)
        {
            // Both tokens are random GUIDs, kept in x.S.Access and x.S.Refresh with the token
            // itself as the key. The one-hour access lifetime matches expires_in of 3600 seconds.
            // Tokens issued earlier for the user stay valid.
            var access = Guid.NewGuid().ToString();
            var refresh = Guid.NewGuid().ToString();
            var expires = DateTime.UtcNow.AddHours(1);
            x.S.Access[access] = new Token { UserId = user.Id, Expires = expires };
            x.S.Refresh[refresh] = new Token { UserId = user.Id, Expires = DateTime.UtcNow.AddDays(30) };
            return new { access_token = access, refresh_token = refresh, expires, token_type = "bearer", expires_in = 3600 };
        }

        /// <summary>
        /// Profile shape used by the profile routes. username is the phone number when there is
        /// one, otherwise the e-mail, and the phone also appears nested under phoneNumber.
        /// </summary>
        public static object User(Ctx x, UserRec u) => new
        {
            id = u.Id, username = u.Phone ?? u.Email, email = u.Email, firstName = u.FirstName, lastName = u.LastName, image = u.Image,
            dateOfBirth = u.DateOfBirth, phoneNumber = new { number = u.Phone }, destinationId = u.DestinationId,
        };
    }
}
