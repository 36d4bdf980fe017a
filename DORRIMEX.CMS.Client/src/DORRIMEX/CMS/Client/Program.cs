/*
 * Boots the Blazor WebAssembly client. Main creates the host, mounts the App and HeadOutlet root
 * components, registers services through AddServices, then builds and runs the host. AddServices
 * registers one scoped HttpClient aimed at the configured host URL, which the HttpClient-based
 * client services receive. It also registers client implementations of the shared service
 * interfaces, validators keyed by model type, local storage, and the authentication and
 * authorization services.
 */
using Blazored.LocalStorage;
using CMS.Client.Services;
using DORRIMEX.CMS.Client.Service;
using DORRIMEX.CMS.Client.Services;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Services;
using DORRIMEX.CMS.Shared.UI.Validators;
using FluentValidation;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using System;
using System.Net.Http;

namespace DORRIMEX.CMS.Client
{
    public class Program
    {
        static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            // App renders into the element matching the #app selector, and HeadOutlet appends page
            // head content after the existing head children.
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            // All registrations must be made before Build, because the built host's service
            // provider is fixed from then on.
            AddServices(builder.Services, builder.Configuration);

            await builder.Build().RunAsync();
        }

        /// <summary>
        /// The registrations, apart from the host, so a test can register the same services.
        /// </summary>
        public static void AddServices(IServiceCollection services, IConfiguration configuration)
        {
            // Resource lookups go under a Resources folder. The later JsonStringLocalizerFactory
            // registration is the one resolved for IStringLocalizerFactory, because the last
            // registration of a service wins.
            services.AddLocalization(options => options.ResourcesPath = "Resources");

            services.AddScoped(sp =>
            {
                // HostUrl must be set in configuration: a missing value yields null, and new Uri
                // then throws when an HttpClient is first resolved.
                return new HttpClient() { BaseAddress = new Uri(configuration["HostUrl"]) };
            });

            // In WebAssembly the single scope lasts until the page reloads, so each scoped service
            // here acts as one shared instance for the whole session.
            services.AddScoped<IMenuService, ClientMenuService>();
            services.AddScoped<IProductService, ClientProductService>();
            services.AddScoped<IAccountService, DORRIMEX.CMS.Client.Service.ClientAccountService>();
            services.AddScoped<DORRIMEX.CMS.Client.Services.ClientHttpService>();

            services.AddScoped<IDisplayCarService, ClientDisplayCarService>();

            services.AddScoped<IWebsiteService, ClientWebsiteService>();
            services.AddScoped<ICatalogService, CatalogService>();
            services.AddScoped<IWebBasketService, ClientWebBasketService>();
            services.AddScoped<ICheckoutService, ClientCheckoutService>();
            services.AddScoped<IPaymentService, ClientPaymentService>();
            services.AddScoped<IAddressService, ClientAddressService>();
            services.AddScoped<IAddressLookupService, LoqateAddressLookupService>();
            services.AddScoped<IAllocatedAreaService, ClientAllocatedAreaService>();
            services.AddScoped<IEDocumentService, ClientEDocumentService>();
            services.AddScoped<IQuestionnaireService, ClientQuestionnaireService>();
            services.AddScoped<ISafService, ClientSafService>();
            services.AddScoped<ITrackEntryService, ClientTrackEntryService>();
            // This replaces the localizer factory that AddLocalization registered.
            services.AddScoped<IStringLocalizerFactory, JsonStringLocalizerFactory>();
            services.AddScoped<IToastService, ToastService>();
            services.AddScoped<IModalService, ModalService>();
            services.AddScoped<TopBarIconService>();

            // The validators FluentValidationValidator finds by the edited model's type.
            services.AddScoped<IValidator<DORRIMEX.CMS.Common.DTOs.Checkout.CheckoutDTO>, CheckoutDTOValidator>();
            services.AddScoped<IValidator<CheckInParticipantDTO>, CheckInParticipantValidator>();
            services.AddScoped<IValidator<ClubDTO>, ClubRegisterValidator>();
            services.AddScoped<IValidator<LoginRequestDTO>, LoginRequestDTOValidator>();
            services.AddScoped<IValidator<OrderManageDTO>, OrderManageValidator>();
            services.AddScoped<IValidator<ParticipantDTO>, ParticipantValidator>();
            services.AddScoped<IValidator<DORRIMEX.CMS.Common.DTOs.Questionnaire.QuestionDTO>, QuestionValidator>();
            services.AddScoped<IValidator<RegisterRequestDTO>, RegisterRequestDTOValidator>();

            // The local storage service is registered so that client services and components can
            // take it as a dependency.
            services.AddBlazoredLocalStorage();
            services.AddScoped<ClientAuthenticationStateProvider>();
            // AuthenticationStateProvider maps onto the same ClientAuthenticationStateProvider
            // instance. A call to NotifyAuthenticationChange on the concrete class therefore
            // reaches every component that watches the abstract provider.
            services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<ClientAuthenticationStateProvider>());

            // AuthorizeView (the NeedsAuth page templates, the account widgets) needs the authorization services.
            services.AddAuthorizationCore();
            // Makes the current authentication state available to every component as a cascading
            // parameter, which AuthorizeView reads.
            services.AddCascadingAuthenticationState();
        }
    }
}
