// Stands in for the company's rider services: destination, terms, friends, notifications, documents, social feed and support.
using System;
using System.Linq;

namespace FenleNor.Server
{
    static class PersonalRoutes
    {
        public static void Map(StandInServer s)
        {
            s.Map("PUT", "/api/v2/me/destination", true, x =>
            {
                var id = x.BodyInt("destinationId");
                if (!x.S.Seed.Regions.SelectMany(r => r.Destinations).Any(d => d.Id == id))
                {
                    throw new ApiError(400, "No such destination");
                }
                x.User.DestinationId = id;
                return null;
            });

            s.Map("GET", "/api/v2/terms/status", true, x => Terms(x));
            s.Map("POST", "/api/v2/terms/status", true, x =>
            {
                x.User.TermsDate = DateTime.UtcNow;
                return Terms(x);
            });

            s.Map("GET", "/api/v2/friends", true, x =>
            {
                var search = (x.Query("search") ?? "").Trim();
                return x.S.Friends.Where(f => f.UserId == x.User.Id).Select(f => (f, u: x.S.Users[f.FriendUserId]))
                    .Where(p => search == "" || $"{p.u.FirstName} {p.u.LastName} {p.u.Email} {p.u.Phone}".Contains(search, StringComparison.OrdinalIgnoreCase))
                    .Select(p => FriendOut(p.f, p.u));
            });

            s.Map("POST", "/api/v2/friends", true, x =>
            {
                var email = x.BodyString("emailAddress")?.Trim();
                if (string.IsNullOrEmpty(email) || !email.Contains('@'))
                {
                    throw new ApiError(400, "Please enter your friend's e-mail address");
                }
                if (string.Equals(email, x.User.Email, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ApiError(400, "You cannot add yourself");
                }
                var friend = x.S.UserByEmail(email);
                if (friend == null)
                {
                    friend = new UserRec { Id = Guid.NewGuid().ToString(), Email = email, FirstName = x.BodyString("firstName"), LastName = x.BodyString("lastName") };
                    x.S.Users[friend.Id] = friend;
                    x.Log($"E-mail to {email}: {x.User.FirstName} added you as a friend; sign up to share tickets");
                }
                var link = x.S.Friends.FirstOrDefault(f => f.UserId == x.User.Id && f.FriendUserId == friend.Id);
                if (link != null)
                {
                    throw new ApiError(400, $"{email} is already one of your friends");
                }
                x.S.Friends.Add(link = new FriendLink { Id = x.S.Id(), UserId = x.User.Id, FriendUserId = friend.Id });
                return FriendOut(link, friend);
            });

            s.Map("DELETE", "/api/v2/friends/{id}", true, x =>
            {
                if (x.S.Friends.RemoveAll(f => f.UserId == x.User.Id && f.Id == x.RouteInt("id")) == 0)
                {
                    throw new ApiError(404, "No such friend");
                }
                return null;
            });

            s.Map("POST", "/api/v2/health-status", true, x =>
            {
                x.Log($"Health status from {x.User.Id}: {x.BodyString("reason")} on {x.BodyString("date")}");
                return true;
            });

            s.Map("GET", "/api/v2/documents", false, x => new { objects = x.S.Seed.Documents });

            s.Map("GET", "/api/v2/social/tweets", false, x => new
            {
                objects = x.S.Seed.Tweets.Where(t => string.Equals(t.Handle, (x.Query("handle") ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase))
                    .OrderBy(t => t.MinutesAgo).Take(x.QueryInt("count", 10)).Select(t => new
                    {
                        name = t.Name, username = t.Username, content = t.Content, image = t.Image, url = t.Url,
                        date = x.S.Loaded.AddMinutes(-t.MinutesAgo), subSubTitle = Out.Ago(x.S.Loaded.AddMinutes(-t.MinutesAgo)),
                    })
            });

            s.Map("GET", "/api/v2/notifications", true, x => new
            {
                objects = x.S.Notes.Where(n => n.UserId == null || n.UserId == x.User.Id).OrderByDescending(n => n.Date).Select(NoteOut)
            });

            s.Map("GET", "/api/v2/notifications/subscriptions", true, x => new
            {
                objects = x.S.Subs.Where(b => b.UserId == x.User.Id).Select(b => new { endpointToken = x.User.PushToken ?? "local", groupName = b.Key, action = b.Action })
            });

            s.Map("POST", "/api/v2/notifications/subscriptions", true, x =>
            {
                string key = x.BodyString("key"), type = Name(Actions, x.BodyString("type")) ?? "All_Notifications";
                if (string.IsNullOrEmpty(key))
                {
                    throw new ApiError(400, "Nothing to subscribe to");
                }
                if (!x.S.Subs.Any(b => b.UserId == x.User.Id && b.Key == key && b.Action == type))
                {
                    x.S.Subs.Add(new Sub { UserId = x.User.Id, Key = key, Action = type });
                }
                return null;
            });

            s.Map("DELETE", "/api/v2/notifications/subscriptions", true, x =>
            {
                x.S.Subs.RemoveAll(b => b.UserId == x.User.Id && b.Key == x.Query("key") && (string.IsNullOrEmpty(x.Query("type")) || b.Action == Name(Actions, x.Query("type"))));
                return null;
            });

            s.Map("GET", "/api/v2/notifications/followed", true, x => new
            {
                objects = x.S.Friends.Where(f => f.UserId == x.User.Id).Select(f => x.S.Users[f.FriendUserId]).Select(u => new
                {
                    user = new { id = u.Id, firstName = u.FirstName, lastName = u.LastName },
                    latestUpdate = x.S.Notes.Where(n => n.UserId == u.Id).OrderByDescending(n => n.Date).Select(NoteOut).FirstOrDefault(),
                })
            });

            s.Map("GET", "/api/v2/notifications/users/{userId}", true, x =>
            {
                var userId = x.Route("userId");
                if (userId != x.User.Id && !x.S.Friends.Any(f => f.UserId == x.User.Id && f.FriendUserId == userId))
                {
                    throw new ApiError(403, "You do not follow this person");
                }
                DateTime from = x.QueryDate("from") ?? DateTime.Today, to = x.QueryDate("to") ?? from.Date.AddDays(1);
                return new { objects = x.S.Notes.Where(n => n.UserId == userId && n.Date >= from && n.Date <= to).OrderByDescending(n => n.Date).Select(NoteOut) };
            });

            s.Map("PUT", "/api/v2/notifications/device-token", true, x =>
            {
                // One phone, one rider: the token moves to whoever signed in on it last.
                foreach (var other in x.S.Users.Values.Where(u => u != x.User && u.PushToken == x.BodyString("token")))
                {
                    other.PushToken = null;
                }
                x.User.PushToken = x.BodyString("token");
                x.Log($"Push token for {x.User.Id}: {x.User.PushToken}");
                return null;
            });

            // The phone removes its token as it signs out, when it holds no session any more: the token names it.
            s.Map("DELETE", "/api/v2/notifications/device-token", false, x =>
            {
                var token = x.BodyString("token");
                foreach (var u in x.S.Users.Values.Where(u => !string.IsNullOrEmpty(token) && u.PushToken == token))
                {
                    u.PushToken = null;
                    x.Log($"Push token removed for {u.Id}: {token}");
                }
                return null;
            });

            s.Map("POST", "/api/v1/support", false, x =>
            {
                var code = Name(Issues, x.BodyString("enquiryTypeCode"));
                var topic = x.S.Seed.HelpTopics.FirstOrDefault(t => t.Code == code) ?? x.S.Seed.HelpTopics.First(t => t.Code == null);
                var reference = "SR-" + x.S.Id();
                x.Log($"Support {reference} to {topic.Team}: {x.BodyString("enquiryType") ?? code} from {x.BodyString("firstName")} {x.BodyString("lastName")} <{x.BodyString("emailAddress")}> {x.BodyString("mobileNumber")} (user {x.BodyString("userId") ?? x.User?.Id}): {x.BodyString("message")} {x.BodyValue("extras")}");
                if (code == "DeleteAccount" && x.User != null)
                {
                    DeleteUser(x, x.User);
                }
                return Out.Ok(new { reference }, $"{topic.Reply} Your reference is {reference}.");
            });
        }

        static readonly string[] Actions = { "All_Notifications", "Region", "Service", "ServiceLiveMap", "Plan", "Scheduled", "Disruption", "ROI" };
        static readonly string[] Issues = { "RequestTicket", "BookingRequest", "BookACoach", "BusFeedback", "AdditionalCapacityRequired", "DeleteAccount" };

        /// <summary>A signed-in rider's deletion request: the account, its sessions, friendships, basket and subscriptions go.</summary>
        static void DeleteUser(Ctx x, UserRec u)
        {
            x.S.Users.Remove(u.Id);
            foreach (var tokens in new[] { x.S.Access, x.S.Refresh })
            {
                foreach (var key in tokens.Where(t => t.Value.UserId == u.Id).Select(t => t.Key).ToList())
                {
                    tokens.Remove(key);
                }
            }
            x.S.Friends.RemoveAll(f => f.UserId == u.Id || f.FriendUserId == u.Id);
            x.S.Carts.Remove(u.Id);
            x.S.Subs.RemoveAll(sub => sub.UserId == u.Id);
            x.Log($"Account {u.Id} deleted");
        }

        /// <summary>An enum sent by name or by number (the client's default JSON writes numbers).</summary>
        static string Name(string[] names, string value) =>
            int.TryParse(value, out var i) && i >= 0 && i < names.Length ? names[i] : names.FirstOrDefault(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase)) ?? value;

        static object Terms(Ctx x)
        {
            var terms = x.S.Seed.Terms;
            return new { agreed = x.User.TermsDate >= terms.Date, date = x.User.TermsDate ?? terms.Date, url = terms.Url };
        }

        static object FriendOut(FriendLink f, UserRec u) => new
        {
            id = f.Id,
            friend = new { id = u.Id, emailAddress = u.Email, phoneNumber = u.Phone, firstName = u.FirstName, lastName = u.LastName, image = u.Image },
        };

        static object NoteOut(Note n) => new
        {
            date = n.Date, @event = n.Event, type = n.Type,
            details = new
            {
                booking = n.BookingId == null ? null : new { id = n.BookingId },
                serviceUpdate = n.ServiceUpdate == null ? null : new { title = n.ServiceUpdate.Title, subTitle = n.ServiceUpdate.SubTitle, description = n.ServiceUpdate.Description, affectedServices = n.ServiceUpdate.AffectedServices },
                ticket = n.FareId == null ? null : new { ticketId = n.FareId }, service = n.LineName == null ? null : new { lineName = n.LineName },
                user = n.FirstName == null ? null : new { firstName = n.FirstName }, stop = n.StopName == null ? null : new { name = n.StopName },
            },
            content = new { subject = n.Subject, message = n.Message },
        };
    }
}
