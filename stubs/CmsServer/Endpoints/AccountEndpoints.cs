// Stand-in for the CMS server, which is not in the tree: /api/Account (session, login, account pages).
using System.Security.Cryptography;
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Mvc;

namespace CmsServer.Endpoints;

public static class AccountEndpoints
{
    private const int OrdersPageSize = 5;
    private const int VouchersPageSize = 10;

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/Account/GetSession", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync) return Results.Json(LoginResponse(store.Session(ctx)));
        });

        app.MapPost("/api/Account/LogIn", (LoginRequestDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var session = store.Session(ctx);
                var customer = store.FindCustomer(req.Email);
                if (customer == null || !Store.CheckPassword(customer, req.Password))
                    return Results.Json(new LoginResponseDTO { LoginStatus = customer == null ? eLoginStatus.NotFound : eLoginStatus.InvalidCredentials }, statusCode: 401);
                session.Customer = customer;
                session.KeepLoggedIn = req.KeepLoggedIn;
                session.Expiry = DateTime.UtcNow.AddSeconds(session.Seconds);
                return Results.Json(LoginResponse(session));
            }
        });

        app.MapPost("/api/Account/LogOff", (LogoutRequestDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var session = store.Session(ctx);
                var customer = session.Customer;
                if (req.AllSessions == true && customer != null)
                    foreach (var other in store.Sessions.Values.Where(s => s.Customer == customer)) other.Customer = null;
                store.ClearBasket(session.Basket);
                store.Sessions.Remove(session.Id);
                return Results.Text("Session-Id=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/", "text/plain");
            }
        });

        app.MapPost("/api/Account/CreateAccount", (RegisterRequestDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                if (string.IsNullOrWhiteSpace(req.Email) || (req.Password?.Length ?? 0) < 8 || store.FindCustomer(req.Email) != null)
                    return Results.BadRequest();
                var customer = new Customer
                {
                    Email = req.Email.Trim(),
                    PasswordHash = Store.HashPassword(req.Password),
                    Firstname = req.FirstName,
                    Surname = req.Surname,
                    MainPhone = req.ContactNumber,
                    DateOfBirth = req.DateOfBirth,
                    PassportNumber = req.PassportNumber,
                    MarketingFlags = req.MarketingFlags ?? new()
                };
                if (req.Address != null)
                    customer.AddressBook.Add(new AddressBookDTO { PublicId = Guid.NewGuid(), Address = req.Address, Type = "Home", IsDefault = true });
                foreach (var o in req.ProtectionOptions ?? new())
                {
                    customer.ProtectionOptions[o.Id] = o.Allow;
                    customer.ProtectionChanged[o.Id] = DateTime.UtcNow;
                }
                store.Data.Customers.Add(customer);
                var session = store.Session(ctx);
                session.Customer = customer;
                return Results.Json(LoginResponse(session));
            }
        });

        app.MapPost("/api/Account/CheckIfRegistered", ([FromBody] string email, Store store) =>
        {
            lock (store.Sync) return Results.Json(store.FindCustomer(email) != null);
        });

        app.MapPost("/api/Account/AccountAddressUsed", ([FromBody] string email, Store store) =>
        {
            lock (store.Sync) return Results.Json(store.FindCustomer(email) != null);
        });

        app.MapPost("/api/Account/RequestPasswordReset", (PasswordResetRequestDTO req, HttpContext ctx, Store store, ILogger<Store> log) =>
        {
            lock (store.Sync)
            {
                var customer = store.FindCustomer(req.EmailAddress);
                if (customer != null)
                {
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                    store.ResetTokens[token] = new ResetToken { Token = token, Customer = customer, ReturnUrl = req.ReturnUrl, Expiry = DateTime.UtcNow.AddHours(1) };
                    var origin = Uri.TryCreate(req.ReturnUrl, UriKind.Absolute, out var u) ? u.GetLeftPart(UriPartial.Authority) : $"{ctx.Request.Scheme}://{ctx.Request.Host}";
                    // The real server emails this link; the stand-in writes it to the console.
                    log.LogWarning("Password reset link for {Email}: {Link}", customer.Email, $"{origin}/reset-password?token={token}");
                }
                return Results.Ok();
            }
        });

        app.MapPost("/api/Account/ValidateResetPasswordToken", ([FromBody] string token, Store store) =>
        {
            lock (store.Sync) return ValidToken(store, token) != null ? Results.Ok() : Results.BadRequest();
        });

        app.MapPost("/api/Account/ResetPassword", (ResetPasswordDTO req, Store store) =>
        {
            lock (store.Sync)
            {
                var token = ValidToken(store, req.ResetToken);
                if (token == null || (req.Password?.Length ?? 0) < 8) return Results.BadRequest();
                token.Customer.PasswordHash = Store.HashPassword(req.Password);
                store.ResetTokens.Remove(token.Token);
                return Results.Text(string.IsNullOrEmpty(token.ReturnUrl) ? "/" : token.ReturnUrl, "text/plain");
            }
        });

        app.MapGet("/api/Account/Profile", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                return Results.Json(new AccountInfoDTO { Title = c.Title, Firstname = c.Firstname, Surname = c.Surname, Email = c.Email, DateOfBirth = c.DateOfBirth, MainPhone = c.MainPhone });
            }
        });

        app.MapPost("/api/Account/Profile", (AccountInfoDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                var other = store.FindCustomer(req.Email);
                if (string.IsNullOrWhiteSpace(req.Email) || (other != null && other != c)) return Results.BadRequest();
                (c.Title, c.Firstname, c.Surname, c.Email, c.DateOfBirth, c.MainPhone) = (req.Title, req.Firstname, req.Surname, req.Email.Trim(), req.DateOfBirth, req.MainPhone);
                return Results.Ok();
            }
        });

        app.MapPost("/api/Account/ChangePassword", (ChangePasswordRequestDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                if (!Store.CheckPassword(c, req.OldPassword) || (req.NewPassword?.Length ?? 0) < 8) return Results.BadRequest();
                c.PasswordHash = Store.HashPassword(req.NewPassword);
                return Results.Ok();
            }
        });

        app.MapGet("/api/Account/ContactPreferences", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                return Results.Json(new ContactPreferencesDTO
                {
                    ProtectionOptions = ProtectionOptions(store, c),
                    MarketingFlags = Flags(store.Data.MarketingFlags, c?.MarketingFlags),
                    Newsletters = Flags(store.Data.Newsletters, c?.Newsletters)
                });
            }
        });

        app.MapPost("/api/Account/ContactPreferences", (ContactPreferencesDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                foreach (var o in req.ProtectionOptions ?? new()) SetProtection(c, o.Id, o.Allow);
                if (req.MarketingFlags != null) c.MarketingFlags = req.MarketingFlags.Where(f => f.Allow && f.Id != null).Select(f => f.Id.Value).ToList();
                if (req.Newsletters != null) c.Newsletters = req.Newsletters.Where(f => f.Allow && f.Id != null).Select(f => f.Id.Value).ToList();
                return Results.Ok();
            }
        });

        app.MapPut("/api/Account/DataProtection/{id:int}", (int id, [FromBody] bool allow, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                if (store.Data.DataProtectionOptions.All(o => o.Id != id)) return Results.NotFound();
                SetProtection(c, id, allow);
                return Results.Ok();
            }
        });

        app.MapGet("/api/Account/Orders/{page:int}", (int page, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                var orders = store.Orders.Values.Where(o => o.Confirmed && o.Customer == c).OrderByDescending(o => o.ConfirmedOn).ToList();
                return Results.Json(new ListDTO<OrderInfoDTO>
                {
                    Page = page,
                    MaxPage = Math.Max(0, (orders.Count - 1) / OrdersPageSize),
                    Items = orders.Skip(page * OrdersPageSize).Take(OrdersPageSize).Select(o => new OrderInfoDTO
                    {
                        OrderId = o.Ref,
                        PublicId = o.PublicId,
                        PrintJobPublicId = o.PrintJobId,
                        DateOrdered = o.ConfirmedOn ?? o.Created,
                        HasEDocuments = o.Lines.Any(l => l.Product.CanBeDeliveredElectronic),
                        IsPosting = o.Delivery is { Electronic: false },
                        Summary = $"{o.Lines.Sum(l => l.Quantity)} item(s), {o.CurrencyCode} {Store.LinesTotal(o) + (o.Delivery?.UnitPriceIncVAT ?? 0) - Store.DiscountTotal(o):0.00}",
                        ItemGroups = store.BasketDto(o.Lines, null, o).ItemGroups
                    }).ToList()
                });
            }
        });

        app.MapGet("/api/Account/Vouchers/{page:int}", (int page, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                var vouchers = store.Data.Vouchers.Where(v => string.Equals(v.OwnerEmail, c.Email, StringComparison.OrdinalIgnoreCase)).ToList();
                return Results.Json(new ListDTO<VoucherInfoDTO>
                {
                    Page = page,
                    MaxPage = Math.Max(0, (vouchers.Count - 1) / VouchersPageSize),
                    Items = vouchers.Skip(page * VouchersPageSize).Take(VouchersPageSize).Cast<VoucherInfoDTO>().ToList()
                });
            }
        });

        app.MapGet("/api/Account/Credits", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                return c == null ? Results.Unauthorized() : Results.Json(c.Credits);
            }
        });

        app.MapGet("/api/Account/PaymentReceipt/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null || !o.Confirmed) return Results.NotFound();
                var b = store.Data.Business ?? new Business();
                var groups = o.Lines.GroupBy(l => l.Product.EventId).Select(g =>
                {
                    var ev = store.FindEvent(g.Key);
                    return new PaymentReceiptDTO.LineGroupDTO
                    {
                        CollectionId = g.Key ?? Guid.Empty,
                        Name = ev?.Name ?? "Shop",
                        VenueFullName = ev?.VenueFullName,
                        EventDate = ev?.Date,
                        Lines = g.Select(l => new PaymentReceiptDTO.LineDTO
                        {
                            Name = l.Product.Name,
                            Quantity = l.Quantity,
                            VatPercent = l.Product.VatPercent,
                            UnitPriceIncVAT = l.UnitPrice,
                            UnitPriceExcVAT = Math.Round((l.UnitPrice ?? 0) * 100 / (100 + l.Product.VatPercent), 2)
                        }).ToList()
                    };
                }).ToList();
                var extras = new List<PaymentReceiptDTO.LineDTO>();
                if (o.Delivery != null)
                    extras.Add(new() { Name = o.Delivery.Name, Quantity = 1, VatPercent = 20, UnitPriceIncVAT = o.Delivery.UnitPriceIncVAT, UnitPriceExcVAT = Math.Round(o.Delivery.UnitPriceIncVAT / 1.2m, 2) });
                foreach (var promo in o.Promos)
                {
                    var amount = -Store.Discount(o, promo);
                    extras.Add(new() { Name = promo.Description ?? promo.Code, Quantity = 1, VatPercent = 20, UnitPriceIncVAT = amount, UnitPriceExcVAT = Math.Round(amount / 1.2m, 2) });
                }
                if (extras.Count > 0) groups.Add(new() { Name = "Delivery and discounts", Lines = extras });
                return Results.Json(new PaymentReceiptDTO
                {
                    OrderRef = o.Ref,
                    DocumentDate = o.ConfirmedOn ?? o.Created,
                    CustomerName = o.Customer?.FullName,
                    CustomerAddress = o.InvoiceAddress ?? o.Customer?.DefaultAddress,
                    BusinessName = b.Name, BusinessAddress = b.Address, BusinessEmail = b.Email, BusinessPhone = b.Phone,
                    BusinessVat = b.Vat, BusinessCompanyNumber = b.CompanyNumber,
                    CurrencyCode = o.CurrencyCode,
                    LineGroups = groups,
                    Payments = o.Payments.Select(p => new PaymentReceiptDTO.PaymentInfoDTO { Id = p.Id, Date = p.Date, Type = p.Type, AdditionalInfo = p.Info, AmountIncVat = p.Amount }).ToList()
                });
            }
        });
    }

    public static LoginResponseDTO LoginResponse(Session s) => new()
    {
        LoginStatus = s.Customer != null ? eLoginStatus.Active : eLoginStatus.Anonymous,
        SessionId = s.Id,
        ClaimId = "sid",
        Cookie = Store.SessionCookie(s)
    };

    /// <summary>The one catalogue of data-protection options, with the customer's choices.</summary>
    public static List<DataProtectionOptionDTO> ProtectionOptions(Store store, Customer c) =>
        store.Data.DataProtectionOptions.Select(o => new DataProtectionOptionDTO
        {
            Id = o.Id, Name = o.Name, Description = o.Description,
            Allow = c != null && c.ProtectionOptions.GetValueOrDefault(o.Id),
            LastChanged = c?.ProtectionChanged.GetValueOrDefault(o.Id) ?? default
        }).ToList();

    private static void SetProtection(Customer c, int id, bool allow)
    {
        c.ProtectionOptions[id] = allow;
        c.ProtectionChanged[id] = DateTime.UtcNow;
    }

    private static List<WidgetItem> Flags(List<WidgetItem> catalogue, List<int> chosen) =>
        catalogue.Select(f => new WidgetItem { Id = f.Id, Title = f.Title, Desc = f.Desc, ImageUrl = f.ImageUrl, Allow = chosen?.Contains(f.Id ?? 0) == true }).ToList();

    private static ResetToken ValidToken(Store store, string token) =>
        token != null && store.ResetTokens.TryGetValue(token, out var t) && t.Expiry > DateTime.UtcNow ? t : null;
}
