// Stands in for the company's ticket shop and the billing service: products, groups, cart, payments, orders and owned tickets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace FenleNor.Server
{
    static class ShopRoutes
    {
        public static void Map(StandInServer s)
        {
            s.Map("GET", "/api/v2/tickets", false, x => new { objects = Page(x, Products(x, null)) });

            s.Map("GET", "/api/v2/tickets/tags", false, x =>
            {
                var used = Products(x, null).SelectMany(p => p.Tags).ToHashSet();
                return new { objects = new[] { new { key = "tags", objects = x.S.Seed.Tags.Where(t => used.Contains(t.Id)) } } };
            });

            s.Map("GET", "/api/v2/ticket-groups", true, x =>
            {
                var region = x.S.RegionByName(x.Query("region"));
                return new { objects = x.S.Seed.Groups.Where(g => region == null || g.RegionId == region.Id).Select(g => GroupOut(x, g)) };
            });

            s.Map("GET", "/api/v2/ticket-groups/{id}/tickets", true, x =>
            {
                var g = Group(x);
                if (Status(x, g) != "Confirmed")
                {
                    throw new ApiError(403, "You are not a member of " + g.Name);
                }
                return new { objects = Page(x, Products(x, g.Id)) };
            });

            s.Map("POST", "/api/v2/ticket-groups/{id}/join", true, x =>
            {
                var g = Group(x);
                var code = x.BodyString("code");
                if (!string.IsNullOrEmpty(code))
                {
                    if (!string.Equals(code.Trim(), g.JoinCode, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ApiError(400, "That code is not right for " + g.Name);
                    }
                    x.S.Memberships[(x.User.Id, g.Id)] = "Confirmed";
                }
                else if (g.JoinByRequest)
                {
                    if (Status(x, g) != "Confirmed")
                    {
                        x.S.Memberships[(x.User.Id, g.Id)] = "Requested";
                    }
                    x.Log($"Group {g.Name}: {x.User.Id} asks to join");
                }
                else
                {
                    throw new ApiError(400, g.Name + " needs a code to join");
                }
                return GroupOut(x, g);
            });

            s.Map("GET", "/api/v2/tickets/mine/{code}", true, x =>
            {
                var t = Mine(x);
                if (t.Status != "Activated")
                {
                    throw new ApiError(400, t.Status == "Finished" ? "This ticket has expired" : "This ticket is not active");
                }
                return TicketItem(x, t);
            });

            s.Map("POST", "/api/v2/tickets/mine/{code}/activate", true, x =>
            {
                var t = Mine(x);
                var p = x.S.Product(t.ProductId);
                if (t.Status == "Activated")
                {
                    return TicketItem(x, t);
                }
                if (t.Status != "Valid")
                {
                    throw new ApiError(400, $"This ticket cannot be activated ({t.Status})");
                }
                if (t.ActivationAfterDate > DateTime.Now)
                {
                    throw new ApiError(400, $"This ticket can be activated from {t.ActivationAfterDate:dd MMM HH:mm}");
                }
                var trip = new Trip { TripId = x.S.Id(), Activated = DateTime.Now, Expiry = DateTime.Now.AddMinutes(p.ValidMinutes) };
                t.Trips.Add(trip);
                t.ActivationsUsed++;
                t.Status = "Activated";
                t.ExpiryDate = trip.Expiry;
                x.Log($"Ticket {t.Code} activated at {x.BodyString("lat")},{x.BodyString("lng")} until {trip.Expiry:HH:mm}");
                return TicketItem(x, t);
            });

            s.Map("POST", "/api/v2/tickets/mine/{code}/resume", true, x =>
            {
                var t = Mine(x);
                if (t.Status != "OnHold")
                {
                    throw new ApiError(400, "This ticket is not paused");
                }
                t.Status = t.Current != null && t.Current.Expiry > DateTime.Now ? "Activated" : "Valid";
                return null;
            });

            s.Map("POST", "/api/v2/tickets/mine/{code}/gift", true, x =>
            {
                var t = Mine(x);
                var link = x.S.Friends.FirstOrDefault(f => f.UserId == x.User.Id && f.Id == x.BodyInt("friendId")) ?? throw new ApiError(404, "No such friend");
                if (t.Status != "Valid" || t.ActivationsUsed > 0)
                {
                    throw new ApiError(400, "Only unused tickets can be gifted");
                }
                t.UserId = link.FriendUserId;
                x.S.Notes.Add(new Note
                {
                    UserId = link.FriendUserId, Type = "Ticket", Event = "Created", Date = DateTime.Now, FareId = t.FareId, FirstName = x.User.FirstName,
                    Subject = "You have been given a ticket", Message = $"{x.User.FirstName} {x.User.LastName} gave you a {x.S.Product(t.ProductId).Name} ticket."
                });
                x.Log($"Ticket {t.Code} gifted by {x.User.Id} to {link.FriendUserId}");
                return null;
            });

            s.Map("GET", "/api/v2/cart", true, x => CartOut(x));
            s.Map("POST", "/api/v2/cart/items", true, x => AddToCart(x, x.BodyInt("id"), Math.Max(1, x.BodyValue("quantity") == null ? 1 : x.BodyInt("quantity"))));
            s.Map("PUT", "/api/v2/cart/items/{id}", true, x =>
            {
                var line = x.S.Cart(x.User.Id).Lines.FirstOrDefault(l => l.Id == x.RouteInt("id")) ?? throw new ApiError(404, "That item is not in your basket");
                if (x.BodyInt("quantity") <= 0)
                {
                    return RemoveLine(x, line);
                }
                var before = line.Quantity;
                line.Quantity = 0;
                try
                {
                    return AddToCart(x, line.Id, x.BodyInt("quantity"));
                }
                catch (ApiError)
                {
                    line.Quantity = before;
                    throw;
                }
            });
            s.Map("DELETE", "/api/v2/cart/items/{id}", true, x =>
                RemoveLine(x, x.S.Cart(x.User.Id).Lines.FirstOrDefault(l => l.Id == x.RouteInt("id")) ?? throw new ApiError(404, "That item is not in your basket")));
            s.Map("DELETE", "/api/v2/cart", true, x =>
            {
                x.S.Carts[x.User.Id] = new Cart();
                return CartOut(x);
            });
            s.Map("POST", "/api/v2/cart/promo", true, x =>
            {
                var promo = x.S.Seed.PromoCodes.FirstOrDefault(p => string.Equals(p.Code, (x.BodyString("code") ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    ?? throw new ApiError(400, "That promo code is not recognised");
                x.S.Cart(x.User.Id).Promo = promo.Code;
                return CartOut(x);
            });
            s.Map("DELETE", "/api/v2/cart/promo", true, x =>
            {
                x.S.Cart(x.User.Id).Promo = null;
                return CartOut(x);
            });

            s.Map("POST", "/api/v2/payments/initiate", true, x =>
            {
                var total = Total(x, x.S.Cart(x.User.Id)).total;
                if (x.S.Cart(x.User.Id).Lines.Count == 0 || total <= 0)
                {
                    throw new ApiError(400, "There is nothing to pay for");
                }
                var pay = new Payment { Ref = Guid.NewGuid().ToString("N"), UserId = x.User.Id, Amount = total };
                x.S.Payments[pay.Ref] = pay;
                x.Server.LastPaymentRef = pay.Ref;
                x.Log($"Payment {pay.Ref} started for {Out.Money(total)}");
                return new { paymentOptions = new { paymentUrl = $"{x.Base}pay/{pay.Ref}" } };
            });

            s.Map("GET", "/api/v2/payments/methods", true, x => new { paymentOptions = new { paymentUrl = $"{x.Base}payment-methods" } });

            s.Map("GET", "/pay/{ref}", false, PayPage);
            s.Map("GET", "/pay/{ref}/wallet", false, PayPage);
            s.Map("GET", "/payment-methods", false, x => Back(x, x.Query("cancel_url"), "Payment methods not saved"));

            s.Map("GET", "/api/v2/orders", true, x => new
            {
                objects = x.S.Orders.Where(o => o.UserId == x.User.Id).OrderByDescending(o => o.Date).ThenByDescending(o => o.Id)
                    .Skip(Math.Max(0, x.QueryInt("offset", 0))).Take(x.QueryInt("limit", 20)).Select(o => OrderOut(x, o))
            });

            s.Map("GET", "/api/v1/users/{userId}/tickets", true, x =>
            {
                if (x.Route("userId") != x.User.Id)
                {
                    return Out.Fail("These tickets belong to another account");
                }
                return Out.Ok(new
                {
                    tickets = x.S.Tickets.Where(t => t.UserId == x.User.Id).Select(x.S.Age).OrderByDescending(t => t.PurchasedDate).Select(t => Detail(x, t))
                });
            });

            s.Map("POST", "/api/v1/payments/free", true, x =>
            {
                var cart = x.S.Cart(x.User.Id);
                if (cart.Lines.Count == 0)
                {
                    return Out.Fail("Your basket is empty");
                }
                if (Total(x, cart).total != 0)
                {
                    return Out.Fail("This basket needs paying for");
                }
                var order = CreateOrder(x, x.User.Id, x.BodyString("source") ?? "App");
                return Out.Ok(new { orderId = order.Id }, "Complete");
            });
        }

        static IEnumerable<Product> Products(Ctx x, int? groupId)
        {
            var region = x.S.RegionByName(x.Query("region"));
            var tags = x.QueryList("tags");
            return x.S.Seed.Products.Where(p => p.GroupId == groupId
                && (region == null || p.RegionIds.Contains(region.Id))
                && (tags.Length == 0 || p.Tags.Any(tags.Contains))
                && (p.EndDate == null || p.EndDate > DateTime.Now));
        }

        static IEnumerable<object> Page(Ctx x, IEnumerable<Product> products) =>
            products.Skip(x.QueryInt("offset", 0)).Take(x.QueryInt("limit", 100)).Select(p => ProductOut(x, p));

        public static object ProductOut(Ctx x, Product p) => new
        {
            id = p.Id, name = p.Name, content = p.Content, terms = p.Terms, image = p.Image, mobileImage = p.Image,
            category = p.Category ?? "PASSENGER_PRODUCT_DYNAMIC", colour = p.Colour, colourSecondary = p.ColourSecondary,
            price = p.Fares.Count > 0 ? p.Fares.Min(f => f.Price) : p.Price, soldOut = p.SoldOut, canPurchase = !p.SoldOut, active = true,
            maximumAvailable = p.MaximumAvailable, validMinutes = p.ValidMinutes, validLength = p.ValidDays, activations = p.Activations,
            startDate = p.StartDate, endDate = p.EndDate, faresList = string.Join(", ", p.Fares.Select(f => f.Name)),
            fares = p.Fares.Select(f => new
            {
                id = f.Id, name = f.Name, type = f.Type, price = new { total = f.Price, displayTotal = Out.Money(f.Price) },
                validScans = p.Activations, maximumAvailable = f.MaximumAvailable, maximumPassengers = f.MaximumPassengers,
            }),
            tags = x.S.Seed.Tags.Where(t => p.Tags.Contains(t.Id)),
            regions = x.S.Seed.Regions.Where(r => p.RegionIds.Contains(r.Id)).Select(r => new { id = r.Id, name = r.Name }),
            validRoutes = x.S.Seed.Services.Where(v => p.RegionIds.Contains(v.RegionId)).Select(v => v.Name),
        };

        static Group Group(Ctx x) => x.S.Seed.Groups.FirstOrDefault(g => g.Id == x.RouteInt("id")) ?? throw new ApiError(404, "No such group");
        static string Status(Ctx x, Group g) => x.S.Memberships.TryGetValue((x.User.Id, g.Id), out var st) ? st : "NotInGroup";

        static object GroupOut(Ctx x, Group g) => new
        {
            id = g.Id, name = g.Name, description = g.Description, image = g.Image, icon = g.Icon, address = g.Address, status = Status(x, g),
            isValid = Status(x, g) == "Confirmed", joinOptions = new { code = g.JoinCode != null, request = g.JoinByRequest },
        };

        static Owned Mine(Ctx x) =>
            x.S.Age(x.S.Tickets.FirstOrDefault(t => t.Code == x.Route("code") && t.UserId == x.User.Id) ?? throw new ApiError(404, "No such ticket"));

        /// <summary>The v2 ticket with a fresh barcode valid for one minute.</summary>
        public static object TicketItem(Ctx x, Owned t)
        {
            var p = x.S.Product(t.ProductId);
            var fare = p.Fares.FirstOrDefault(f => f.Id == t.FareId);
            var user = x.S.Users[t.UserId];
            var refresh = DateTime.Now.AddSeconds(60);
            return new
            {
                id = t.Id, uniqueCode = t.Code,
                barcode = new { base64 = new { uri = Barcode($"{t.Code}|{t.Current?.TripId}|{DateTime.UtcNow:yyyyMMddHHmmss}") } },
                activatedDate = t.Current?.Activated ?? default, expiryDate = t.ExpiryDate, refreshDate = refresh,
                activationAfterDate = t.ActivationAfterDate, usedCount = t.ActivationsUsed, paid = true,
                activations = new { remaining = p.Activations - t.ActivationsUsed, total = p.Activations },
                details = new { id = t.Id, name = p.Name, fare = fare?.Name, maximumPassengers = fare?.MaximumPassengers ?? 1 },
                user = new { id = user.Id, firstName = user.FirstName, lastName = user.LastName }, tripId = t.Current?.TripId,
            };
        }

        /// <summary>A bar code image (grey-scale PNG, as a data URI) drawing the payload's bits as wide and narrow bars.</summary>
        static string Barcode(string payload)
        {
            var bars = new List<byte>();
            bars.AddRange(Enumerable.Repeat((byte)255, 10));
            foreach (var b in Encoding.ASCII.GetBytes(payload))
            {
                for (int bit = 7; bit >= 0; bit--)
                {
                    bars.AddRange(Enumerable.Repeat((byte)0, ((b >> bit) & 1) == 1 ? 3 : 1));
                    bars.AddRange(Enumerable.Repeat((byte)255, 2));
                }
            }
            bars.AddRange(Enumerable.Repeat((byte)255, 8));
            int width = bars.Count, height = 60;
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(bars.ToArray());
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                z.Write(raw.ToArray());
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, 0, 0, 0, (byte)height, 8, 0, 0, 0, 0 });
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            crc = ~crc;
            png.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            png.Write(body);
            png.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }

        /// <summary>The v1 purchased-ticket row.</summary>
        public static object Detail(Ctx x, Owned t)
        {
            var p = x.S.Product(t.ProductId);
            var fare = p.Fares.FirstOrDefault(f => f.Id == t.FareId);
            return new
            {
                id = t.Id, ticketId = p.Id, fareId = t.FareId, tripId = t.Status == "Activated" ? t.Current?.TripId : null, ticketCode = t.Code,
                name = fare == null ? p.Name : $"{p.Name} ({fare.Name})", ticketName = p.Name, ticketTypeName = fare?.Name ?? p.Name,
                ticketDescription = p.Content, ticketImage = p.Image, ticketColour = p.Colour, ticketColour2 = p.ColourSecondary, terms = p.Terms,
                price = t.Price, status = t.Status, activated = t.Trips.Count > 0, activatedDate = t.Current?.Activated,
                activationAfterDate = t.ActivationAfterDate, expiryDate = t.ExpiryDate, purchasedDate = t.PurchasedDate,
                activationsRemaining = p.Activations - t.ActivationsUsed, totalActivations = p.Activations, isMultiTrip = p.Activations > 1,
                maximumPassengers = fare?.MaximumPassengers ?? 1,
                trips = t.Trips.Select(tr => new { tripId = tr.TripId, activationDate = tr.Activated, expiryDate = tr.Expiry, isActive = tr.Expiry > DateTime.Now }),
            };
        }

        /// <summary>Adds (or raises) a line; quantities are held to what the product allows, with a warning.</summary>
        public static object AddToCart(Ctx x, int id, int quantity)
        {
            var (p, fare) = x.S.Item(id);
            if (p == null)
            {
                throw new ApiError(404, "That ticket is not on sale");
            }
            if (p.SoldOut || p.EndDate < DateTime.Now)
            {
                throw new ApiError(400, p.Name + " is sold out");
            }
            if (p.GroupId != null && (!x.S.Memberships.TryGetValue((x.User.Id, p.GroupId.Value), out var st) || st != "Confirmed"))
            {
                throw new ApiError(403, p.Name + " is only for members of its group");
            }
            var cart = x.S.Cart(x.User.Id);
            cart.Warning = null;
            var line = cart.Lines.FirstOrDefault(l => l.Id == id);
            if (line == null)
            {
                cart.Lines.Add(line = new CartLine { Id = id, ProductId = p.Id });
            }
            line.Quantity += quantity;
            var max = fare?.MaximumAvailable ?? p.MaximumAvailable;
            if (max != null && line.Quantity > max)
            {
                line.Quantity = max.Value;
                cart.Warning = $"Only {max} of {p.Name} can be bought at once";
            }
            return CartOut(x);
        }

        static object RemoveLine(Ctx x, CartLine line)
        {
            var cart = x.S.Cart(x.User.Id);
            cart.Lines.Remove(line);
            cart.Warning = null;
            return CartOut(x);
        }

        static (decimal sub, decimal discount, decimal total, Promo promo) Total(Ctx x, Cart cart)
        {
            decimal sub = 0, eligible = 0;
            var promo = x.S.Seed.PromoCodes.FirstOrDefault(p => p.Code == cart.Promo);
            foreach (var l in cart.Lines)
            {
                var (p, fare) = x.S.Item(l.Id);
                var amount = (fare?.Price ?? p.Price) * l.Quantity;
                sub += amount;
                if (promo != null && (promo.ProductIds == null || promo.ProductIds.Contains(p.Id)))
                {
                    eligible += amount;
                }
            }
            var discount = promo == null ? 0 : Math.Min(eligible, Math.Round(eligible * promo.Percent / 100m, 2) + promo.AmountOff);
            return (sub, discount, sub - discount, promo);
        }

        public static object CartOut(Ctx x)
        {
            var cart = x.S.Cart(x.User.Id);
            var (sub, discount, total, promo) = Total(x, cart);
            return new
            {
                details = cart.Lines.Select(l =>
                {
                    var (p, fare) = x.S.Item(l.Id);
                    var price = fare?.Price ?? p.Price;
                    return new
                    {
                        id = l.Id, productId = p.Id, name = fare == null ? p.Name : $"{p.Name} ({fare.Name})", image = p.Image, quantity = l.Quantity,
                        price,
                        total = price * l.Quantity, displayTotal = Out.Money(price * l.Quantity),
                    };
                }),
                orderTotal = new { subTotal = sub, discount, total, displayTotal = Out.Money(total) }, warningMessage = cart.Warning,
                promoCode = new
                {
                    applied = promo != null, code = promo?.Code,
                    message = promo == null ? null : discount > 0 ? $"{promo.Message} ({Out.Money(discount)} off)" : $"{promo.Message} (nothing in the basket qualifies)",
                },
            };
        }

        /// <summary>Turns the user's basket into an order and tickets, then empties it.</summary>
        public static Order CreateOrder(Ctx x, string userId, string source)
        {
            var cart = x.S.Cart(userId);
            var order = new Order { Id = x.S.Id(), UserId = userId, Source = source, Date = DateTime.Now, Total = Total(x, cart).total };
            foreach (var l in cart.Lines)
            {
                var (p, fare) = x.S.Item(l.Id);
                for (int i = 0; i < l.Quantity; i++)
                {
                    order.TicketIds.Add(x.S.NewTicket(userId, p, fare?.Id ?? p.Id, order.Id).Id);
                }
                x.S.Notes.Add(new Note
                {
                    UserId = userId, Type = "Ticket", Event = "Created", Date = DateTime.Now, FareId = l.Id,
                    Subject = "Ticket purchased", Message = $"{l.Quantity} x {p.Name}{(fare == null ? "" : " (" + fare.Name + ")")} added to My Tickets."
                });
            }
            x.S.Orders.Add(order);
            x.S.Carts[userId] = new Cart();
            x.Log($"Order {order.Id} for {userId}: {order.TicketIds.Count} ticket(s), {Out.Money(order.Total)} ({source})");
            return order;
        }

        static object OrderOut(Ctx x, Order o) => new
        {
            id = o.Id, date = o.Date, complete = true, busPass = false, amount = new { total = o.Total, displayTotal = Out.Money(o.Total) },
            tickets = o.TicketIds.Select(id => x.S.Tickets.First(t => t.Id == id)).Select(t =>
            {
                var p = x.S.Product(t.ProductId);
                var fare = p.Fares.FirstOrDefault(f => f.Id == t.FareId);
                var owner = x.S.Users[t.UserId];
                return new
                {
                    ticket = new { id = p.Id, name = p.Name, image = p.Image, fare = new { id = t.FareId, name = fare?.Name ?? p.Name } },
                    uniqueCode = t.Code, traveller = new { firstName = owner.FirstName, lastName = owner.LastName },
                };
            }),
        };

        /// <summary>The billing service's hosted page: unpaid goes back to cancel_url; paid creates the order once and goes to success_url.</summary>
        static object PayPage(Ctx x)
        {
            if (!x.S.Payments.TryGetValue(x.Route("ref"), out var pay))
            {
                throw new ApiError(404, "No such payment");
            }
            if (!pay.Paid)
            {
                x.Log($"Payment {pay.Ref}: not paid");
                return Back(x, x.Query("cancel_url"), "Payment not completed");
            }
            if (pay.OrderId == null)
            {
                pay.OrderId = CreateOrder(x, pay.UserId, "Card").Id;
            }
            x.Log($"Payment {pay.Ref}: paid, order {pay.OrderId}");
            return Back(x, x.Query("success_url"), "Payment complete");
        }

        static IResult Back(Ctx x, string url, string text) =>
            string.IsNullOrEmpty(url) ? Results.Content($"<html><body><p>{text}</p></body></html>", "text/html") : Results.Redirect(url);
    }
}
