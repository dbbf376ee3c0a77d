/*
 * Sets up the ASP.NET Core host in two stages: ConfigureServices registers the repositories,
 * services, hosted workers, Redis and SignalR plumbing, CORS and RSA-signed JWT bearer
 * authentication, and Configure then builds the request pipeline. Configure first runs Global,
 * which reads configuration, checks and registers library licences, creates the media and log
 * directories, loads the invoice logo, sets up the licence client and Sentry, and starts database
 * initialisation on its own thread. ConfigurePipeline then mounts ServiceStack, routing, CORS,
 * authentication, controllers and the SignalR hub. It copies the hub context, Redis manager,
 * pub/sub manager and task queue into static fields and serves several media folders as static
 * files. The content root stored in AppDb.path_root by the constructor is the base for most paths
 * used afterwards.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.Net.Http.Headers;
using Selroro.Server.Printing;
using Selroro.Server.Socket;
using Microsoft.AspNetCore.SignalR;
using ServiceStack.Redis;
using ServiceStack;
using Microsoft.Extensions.FileProviders;
using System.IO;
using Microsoft.AspNetCore.StaticFiles;
using Selroro.Server.Persistence.Implementation;
using QRCoder;
using ICSharpCode.SharpZipLib.Zip;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Service.Implementation.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Selroro.Server.Service.Implementation.Shop;
using Selroro.Server.Service;
using ServiceStack.OrmLite;
using ServiceStack.Serialization;
using Selroro.Server.Service.Implementation.Appointment;
using Selroro.Server.Service.Implementation.Coupon;
using Selroro.Server.Service.Implementation.Feedback;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Service.Implementation.Version;
using Selroro.Server.Service.Implementation.Gto;
using Selroro.Server.Service.Implementation.Device;
using Selroro.Server.Service.Implementation.Note;
using Selroro.Server.Service.Implementation.Product;
using Selroro.Server.Service.Implementation.Product.Combo;
using Selroro.Server.Service.Implementation.Product.Package;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Report;
using Selroro.Server.Service.Implementation.Chart;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Email;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Layout.Pax;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Qrcode;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Server.Service.Implementation.Voucher;
using Selroro.Server.Service.V3;
using Selroro.Server.Utils;
using System.Security.Cryptography;
using System.Drawing;
using Microsoft.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Options;
using Selroro.Identity.Models;
using Selroro.Server.Attribute;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Migrators;
using Selroro.Server.Options;
using Selroro.Server.Service.Implementation;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Service.Implementation.Automation;
using Selroro.Server.Service.Implementation.Bell;
using Selroro.Server.Service.Implementation.Connection;
using Selroro.Server.Service.Implementation.Discount;
using Selroro.Server.Service.Implementation.i18n;
using Selroro.Server.Service.Implementation.Marketing.Newsletter.Notification;
using Selroro.Server.Workers;
using Selroro.License.Client.Infrastructure.Public;
using Selroro.License.Core.Model;
using Selroro.License.Client.Service;
using Sentry;
using Flurl.Http;

namespace Selroro.Server
{
    public class Startup
    {
        #region Field

        /// <summary>
        /// Host configuration; the services section, the JWT and identity option sections, and the
        /// ServiceStack app settings are all read from it.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Kept so that ConfigureServices and Configure can both check for the Development
        /// environment.
        /// </summary>
        private IHostEnvironment _env;

        #endregion

        #region Ctor

        /// <summary>
        /// Runs before ConfigureServices. It publishes the content root through the static
        /// AppDb.path_root, which the static Global method and the file servers in
        /// ConfigurePipeline rely on.
        /// </summary>
        public Startup(IConfiguration configuration, IHostEnvironment env)
        {
            _configuration = configuration;
            AppDb.path_root = env.ContentRootPath;
            _env = env;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read-only view of the injected configuration; the service and pipeline setup read their
        /// sections through this property.
        /// </summary>
        public IConfiguration Configuration => _configuration;

        #endregion

        #region Method

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Swagger document generation is registered only in Development, matching the
            // UseOpenApi/UseSwaggerUi guard in Configure. Other environments expose no OpenAPI
            // document.
            if (_env.IsDevelopment())
            {
                ConfigureSwagger(services, "v1", "Api");              
            }

            // Bind runs lazily, when IOptions<JwtIssuerOptions> is first resolved, so the section
            // is read then rather than here.
            var jwtIssuerSection = Configuration.GetSection("JwtIssuerOptions");
            services.Configure<JwtIssuerOptions>(options => jwtIssuerSection.Bind(options));
            services.AddMemoryCache();

            #region Service Add

            // utility
            services.AddScoped<TunnelService>()
                .AddScoped<DiscountService>()
                .AddScoped<GtoService>()
                .AddScoped<QRcodeOrderService>();


            // Hosted services are started by the host after the container is built. The queue is a
            // singleton, so every scope and the static BackgroundTaskQueue.queue set in
            // ConfigurePipeline share one instance.
            services
                .AddHostedService<RawPrintHostedService>()
                .AddHostedService<AuditWorker>()
                .AddHostedService<QueuedHostedService>()
                .AddSingleton<IBackgroundTaskQueue, BackgroundTaskQueue>();

            // Scoped registrations below give each HTTP request (or each scope created manually)
            // its own instance, resolved by concrete type.
            services.AddScoped<IdentityService>();
            services.AddScoped<IdentityMigrator>();

            //Database execution services
            services.AddScoped<InvoiceService>();
            services.AddScoped<CustomerRepo>();
            services.AddScoped<InvoiceRepo>();
            services.AddScoped<InvoiceLineRepo>();
            services.AddScoped<InvoiceItemizedRepo>();
            services.AddScoped<CustomerPurchaseHistoryRepo>();
            services.AddScoped<CustomerSpendHistoryRepo>();
            services.AddScoped<AppointmentRepo>();
            services.AddScoped<FeedbackRepo>();
            services.AddScoped<CouponPurchaseItemizedRepo>();
            services.AddScoped<CouponSpendItemizedRepo>();
            services.AddScoped<CustomerPointTransactionRepo>();


            services.AddScoped<TransactionRequestRepo>();
            services.AddScoped<V3ReportsService>();


            services.AddScoped<AppointmentService>();
            services.AddScoped<AppointmentRepo>();

            // Register the report service configuration
            services.TryAddSingleton<Telerik.Reporting.Services.IReportServiceConfiguration>(sp => new Telerik.Reporting.Services.ReportServiceConfiguration
            {
                HostAppId = "Selroro"
            });


            // The signed licence is read once, while services are registered. The factory lambda
            // captures it and builds the Redis clients manager on first resolution, which happens
            // in ConfigurePipeline when the static PubSubManager field is filled.
            var license = LicenseStore.GetSignedLicense(false);
            services.AddSingleton<IRedisClientsManager>(sp =>
                RedisClientFactory.GetCallerClient(license));


            // Singleton, so the instance handed to HubManager in ConfigurePipeline is the same one
            // every injected consumer receives.
            services.AddSingleton<PubSubManager>();
            #endregion

            services.AddScoped<RuleRepo>();
            services.AddScoped<RuleItemRepo>();
            services.AddScoped<RuleManager>();
            services.AddScoped<AuthenticationFilter>();
            services.AddScoped<LicenseAuthFilter>();

            services.AddScoped<Persistence.Implementation.AttributeItemRepo>();
            services.AddScoped<AttributeItemService>();
            services.AddScoped<Persistence.Implementation.AttributeRepo>();
            services.AddScoped<AttributeService>();
      
            services.AddScoped<BellService>();
            services.AddScoped<BkptGtoService>();
            services.AddScoped<BujuGtoService>();

            services.AddScoped<Persistence.Implementation.CategoryRepo>();
            services.AddScoped<CategoryService>();
            services.AddScoped<ChartService>();
            services.AddScoped<CnptGtoService>();
            services.AddScoped<Persistence.Implementation.ComboItemRepo>();
            services.AddScoped<ComboItemService>();
            services.AddScoped<Persistence.Implementation.ComboGroupRepo>();
            services.AddScoped<ComboGroupService>();
            services.AddScoped<Persistence.Implementation.ComboRepo>();
            services.AddScoped<ComboService>();
            services.AddScoped<ConfigService>();
            services.AddScoped<ControlService>();

            services.AddScoped<Persistence.Implementation.CouponRepo>();
            services.AddScoped<CouponService>();
            services.AddScoped<CouponProcessService>();
            services.AddScoped<CouponPurchaseItemizedService>();
            services.AddScoped<CouponSpendItemizedService>();

            services.AddScoped<Persistence.Implementation.CustomerGroupRepo>();
       
            services.AddScoped<CustomerPointTransactionService>();

            services.AddScoped<Persistence.Implementation.CustomerPurchaseHistoryItemizedRepo>();
            services.AddScoped<CustomerPurchaseHistoryItemizedService>();
            services.AddScoped<CustomerPurchaseHistoryService>();

            services.AddScoped<CustomerSpendHistoryItemizedService>();
            services.AddScoped<CustomerSpendHistoryService>();

            services.AddScoped<CustomerSpendIHistoryItemizedRepo>();

            services.AddScoped<DeviceRepo>();
            services.AddScoped<DeviceService>();
            services.AddScoped<DiscountRepo>();
            services.AddScoped<EmailService>();
            // FastZip and QRCodeGenerator are library types registered directly, so each scope
            // gets a fresh instance and no state is shared between requests.
            services.AddScoped<FastZip>();

            services.AddScoped<FeedbackItemizedRepo>();
            services.AddScoped<FeedbackItemizedService>();
            services.AddScoped<FeedbackService>();
            services.AddScoped<FeedbackProcessService>();
            services.AddScoped<FmGtoService>();

            services.AddScoped<GTORepo>();

            services.AddScoped<HtmlRenderEngine>();
            services.AddScoped<HtmlToExcelConverter>();

            services.AddScoped<InvoiceComboItemizedRepo>();
            services.AddScoped<InvoiceComboItemizedService>();
            services.AddScoped<InvoiceDeviceLogService>();
   
            services.AddScoped<InvoiceDiscountRepo>();
            services.AddScoped<InvoiceDiscountService>();
    
            services.AddScoped<InvoiceHistoryRepo>();
            services.AddScoped<InvoiceHistoryService>();
            services.AddScoped<InvoiceHistoryProcessService>();

            services.AddScoped<InvoiceItemizedModifierRepo>();
            services.AddScoped<InvoiceItemizedModifierService>();
            services.AddScoped<InvoiceItemizedService>();

            services.AddScoped<InvoiceItemizedUserRepo>();
            services.AddScoped<InvoiceItemizedUserService>();

            services.AddScoped<InvoiceLineDiscountRepo>();
            services.AddScoped<InvoiceLineDiscountService>();

            services.AddScoped<InvoiceLineService>();
            services.AddScoped<InvoiceProcessService>();

            services.AddScoped<InvoiceUserLogRepo>();
            services.AddScoped<InvoiceSignatureRepo>();
            services.AddScoped<InvoiceSignatureService>();

            services.AddScoped<InvoiceUserLogService>();

            services.AddScoped<ItemRepo>();
            services.AddScoped<ItemService>();
            services.AddScoped<ItemizedReportSlip>();
            services.AddScoped<ItemModifierRepo>();
            services.AddScoped<ItemModifierService>();
            services.AddScoped<JalnebexGtoService>();

            services.AddScoped<KitchenItemizedSlip>();
            services.AddScoped<KitchenService>();
            services.AddScoped<KitchenSlip>();

            services.AddScoped<LicenseAuthService>();
            services.AddScoped<LicenseStandardPaymentMethodService>();

            services.AddScoped<GalvirixGtoService>();
            services.AddScoped<NodeService>();

            services.AddScoped<NoteRepo>();
            services.AddScoped<NoteService>();

            services.AddScoped<NoteGroupRepo>();
            services.AddScoped<NoteGroupService>();

            services.AddScoped<NotificationProcessService>();
            services.AddScoped<NpcGtoService>();
            services.AddScoped<OcGtoService>();


            services.AddScoped<OperationHistoryRepo>();
            services.AddScoped<OperationHistoryService>();

            services.AddScoped<OrderListSlip>();

            services.AddScoped<PackageItemRepo>();
            services.AddScoped<PackageItemService>();

            services.AddScoped<PackageRepo>();
            services.AddScoped<PackageService>();

            services.AddScoped<PaxCapacityRepo>();
            services.AddScoped<PaxCapacityService>();

            services.AddScoped<PaymentCurrencyRepo>();
            services.AddScoped<PaymentMethodRepo>();
            services.AddScoped<PaymentMethodService>();

            services.AddScoped<PaymentRepo>();
            services.AddScoped<PaymentService>(); 
            services.AddScoped<PDFConverter>();
            services.AddScoped<PlsqGtoService>();
            services.AddScoped<PrinterRepo>();
            services.AddScoped<PrinterService>();
            services.AddScoped<PrintService>(); 
            services.AddScoped<QRCodeGenerator>();

            services.AddScoped<QRcodeOrderingMiscService>();
            services.AddScoped<QRcodeOrderProcessService>();
            services.AddScoped<Persistence.Implementation.QRcodeOrderRepo>();

            services.AddScoped<RawPrinterHelper>();
            services.AddScoped<Receipt>();
            services.AddScoped<RelayService>();
            services.AddScoped<ReportService>();
            services.AddScoped<RequestBase>();
            services.AddScoped<RevoConfig>();

            services.AddScoped<SaleService>();

            services.AddScoped<SectionRepo>();
            services.AddScoped<SectionService>();

            services.AddScoped<ShiftReport>();
            services.AddScoped<ShopService>();
      
            services.AddScoped<SinpGtoService>();
            services.AddScoped<StGtoService>();
            services.AddScoped<StringWrapper>();
            services.AddScoped<SummaryReportSlip>();

            services.AddScoped<TableRepo>();
            services.AddScoped<TableReservationMiscService>();
            services.AddScoped<TableReservationProcessService>();

            services.AddScoped<TableReservationRepo>();
            services.AddScoped<TableReservationService>();
            services.AddScoped<TableService>();

            services.AddScoped<TagRepo>();
            services.AddScoped<TagService>();

            services.AddScoped<TaskItemizedRepo>();
            services.AddScoped<TaskItemizedService>();
            services.AddScoped<TaskProcessService>();
            services.AddScoped<TaskRepo>();
            services.AddScoped<TaskService>();

            services.AddScoped<TillRepo>();
            services.AddScoped<TillReportSlip>();
            services.AddScoped<TillService>();
            services.AddScoped<TransactionRepo>();

            services.AddScoped<UserRepo>();
            services.AddScoped<UserService>();

            services.AddScoped<UsGtoService>();

            services.AddScoped<VariantDefinitionRepo>();
            services.AddScoped<VariantDefinitionService>();
            services.AddScoped<VariantRepo>();
            services.AddScoped<VariantService>();

            services.AddScoped<VersionService>();

            services.AddScoped<VoucherItemizedRepo>();
            services.AddScoped<VoucherItemizedService>();
            services.AddScoped<VoucherRepo>();
            services.AddScoped<VoucherService>();

            services.AddScoped<ZplHelper>();

            services.AddScoped<OperationManager>();
            services.AddScoped<PrintManager>();
            services.AddScoped<Receipt3>();
            services.AddScoped<DynamicQrCodeClient>();
            // Singleton, unlike the surrounding scoped services: one processor instance lives for
            // the whole process.
            services.AddSingleton<ISingleTaskProcessor, SingleTaskProcessor>();

            // SetIsOriginAllowed(origin => true) makes the CORS middleware echo the caller's
            // Origin back instead of sending a wildcard. ASP.NET Core rejects AllowAnyOrigin
            // combined with AllowCredentials, so this form is the one that allows credentials.
            services.AddCors(options =>
            {
                options.AddPolicy("MyPolicy", builder => builder
                    .SetIsOriginAllowed(origin => true)
                    .AllowAnyHeader()
                    .AllowAnyMethod()
                    .AllowCredentials());
            });
            #region JWT CONFIG

            // jwt wire up
            // Get options from app settings
            var identitySection = Configuration.GetSection(nameof(IdentityOptions));

            // Configure IdentityOptions
            services.Configure<IdentityOptions>(options => identitySection.Bind(options));

            // Registered as a post-configure step so it runs after AddJwtBearer's own defaults and
            // can take IOptions<IdentityOptions> from the container; the signing key therefore
            // comes from configuration when the bearer options are first built.
            services.AddSingleton<IPostConfigureOptions<JwtBearerOptions>, JwtBearerConfigureService>();

            #endregion

            // EnableDetailedErrors sends exception messages from hub methods to clients.
            // DefaultContractResolver keeps C# property names as declared (no camel-casing), so
            // hub payloads and controller JSON share one naming style.
            services.AddSignalR(hubOptions => { hubOptions.EnableDetailedErrors = true; })
                .AddNewtonsoftJsonProtocol(options => { options.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver(); });
            services.AddControllers()
                .AddNewtonsoftJson(options => { options.SerializerSettings.ContractResolver = new DefaultContractResolver(); });

            // Both defaults point at the JWT bearer scheme, so [Authorize] without a named scheme
            // authenticates and challenges with bearer tokens.
            services.AddAuthentication(options =>
            {
                options.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                options.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            }).AddJwtBearer();
            services.AddAuthorization();


            FlurlHttp.Configure(settings => { });

        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IServiceProvider sp)
        {
            // Serves the OpenAPI document and UI only in Development, where ConfigureSwagger
            // registered the generator.
            if (_env.IsDevelopment())
            {
                app.UseOpenApi();
                app.UseSwaggerUi();

            }
            // Global must finish before the pipeline is built: it creates directories that
            // PhysicalFileProvider in ConfigurePipeline requires to exist, and it registers the
            // ServiceStack licence before UseServiceStack runs. If Global throws, for example on
            // the FTP licence check, startup stops.
            Global();
            ConfigurePipeline(app, env, sp);
        }

        // The pipeline Configure sets up once Global() has passed.
        public void ConfigurePipeline(IApplicationBuilder app, IWebHostEnvironment env, IServiceProvider sp)
        {
            // Registered first, so requests that ServiceStack handles are answered before the
            // rewriter, routing, CORS and authentication middleware below run; other requests fall
            // through.
            app.UseServiceStack(new AutoQueryAppHost
            {
                AppSettings = new NetCoreAppSettings(Configuration)
            });

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // HSTS tells browsers to use HTTPS only; the header is emitted on HTTPS responses
                // and, by default, not for localhost.
                app.UseHsts();
            }

  
   
            // Set up custom content types - associating file extension to MIME type
            var provider = new FileExtensionContentTypeProvider();
            // The static file middleware answers 404 for extensions its provider does not know.
            // Mapping these report extensions to a binary type lets the file servers below return
            // them as downloads.
            provider.Mappings[".rptdoc"] = "application/octet-stream";
            provider.Mappings[".trdp"] = "application/octet-stream";
            provider.Mappings[".rlz"] = "application/octet-stream";

            // Rewrite paths are matched without their leading slash, so ^$ matches only the bare
            // root "/". Because this runs before routing, such a request reaches the endpoints
            // with the path /index.html; skipRemainingRules stops further rewrite rules for it.
            var rewriteOptions = new RewriteOptions().AddRewrite("^$", "/index.html", true);
            app.UseRewriter(rewriteOptions);


            // The order is required: routing selects the endpoint, CORS then applies the policy
            // and answers preflights, and authentication and authorization run before UseEndpoints
            // executes the endpoint.
            app.UseRouting();
            app.UseCors("MyPolicy");
            
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseEndpoints(e =>
            {
                // Returns a fixed greeting for GET "/"; requests for the bare root are rewritten
                // to /index.html earlier in the pipeline.
                e.MapGet("/", async (HttpContext context) => { await context.Response.WriteAsync("Welcome to running ASP.NET Core on AWS Lambda"); });
                e.MapControllers();
                // SignalR clients connect here; their bearer token may arrive in the access_token
                // query string, which JwtBearerConfigureService reads.
                e.MapHub<Hubs>("/hubs/signalr");
            });

            // Copies container-managed objects into static fields so code outside dependency
            // injection can push hub messages, publish through Redis and queue background work.
            // These fields are empty until this point, so anything using them must run after
            // Configure.
            HubManager.Context = sp.GetService<IHubContext<Hubs>>();
            PubSubManager.RedisClientsManager = sp.GetService<IRedisClientsManager>();
            HubManager.PubSubManager = sp.GetService<PubSubManager>();

            BackgroundTaskQueue.queue = app.ApplicationServices.GetService<IBackgroundTaskQueue>();

            // Files under res/sign are served at /sign with directory browsing on. Each response
            // gets a wildcard Access-Control-Allow-Origin set by hand, because these files are
            // served outside the "MyPolicy" CORS handling of endpoints. Cache-Control no-cache
            // makes clients revalidate every time.
            app.UseFileServer(new FileServerOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppDb.path_root, "res", "sign")),
                RequestPath = new PathString("/sign"),
                EnableDirectoryBrowsing = true,
                StaticFileOptions =
                {
                    ContentTypeProvider =
                        provider, // Map all recognized files with a matching mapping, in the provider, to their MIME content types
                    OnPrepareResponse = ctx =>
                    {
                        ctx.Context.Response.Headers["Access-Control-Allow-Origin"] = "*";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowHeaders] =
                            "Origin, X-Requested-With, Content-Type, Accept";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowMethods] = "GET, HEAD";
                        ctx.Context.Response.Headers[HeaderNames.CacheControl] = "no-cache, must-revalidate";
                    }
                }
            });


            //Report file
            app.UseFileServer(new FileServerOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppDb.path_root, Location.MediaReport())),
                RequestPath = new PathString(Location.MediaReportRoute()),
                EnableDirectoryBrowsing = true,
                StaticFileOptions =
                {
                    ContentTypeProvider =
                        provider, // Map all recognized files with a matching mapping, in the provider, to their MIME content types
                    OnPrepareResponse = ctx =>
                    {
                        ctx.Context.Response.Headers["Access-Control-Allow-Origin"] = "*";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowHeaders] =
                            "Origin, X-Requested-With, Content-Type, Accept";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowMethods] = "GET, HEAD";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowHeaders] =
                            "*";
                        ctx.Context.Response.Headers[HeaderNames.CacheControl] = "no-cache, must-revalidate";
                    }
                }
            });

            //QRcode
            app.UseFileServer(new FileServerOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppDb.path_root, Location.QrcodeMedia())),
                RequestPath = new PathString(Location.QrcodeMediaRoute()),
                EnableDirectoryBrowsing = true,
                StaticFileOptions =
                {
                    ContentTypeProvider =
                        provider, // Map all recognized files with a matching mapping, in the provider, to their MIME content types
                    OnPrepareResponse = ctx =>
                    {
                        // The QR code media folder and its route both come from Location; the same
                        // wildcard CORS and no-cache headers are applied as for /sign.
                        ctx.Context.Response.Headers["Access-Control-Allow-Origin"] = "*";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowHeaders] =
                            "Origin, X-Requested-With, Content-Type, Accept";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowMethods] = "GET, HEAD";
                        ctx.Context.Response.Headers[HeaderNames.CacheControl] = "no-cache, must-revalidate";
                    }
                }
            });


            //Tax calculation
            app.UseFileServer(new FileServerOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppDb.path_root, Location.TaxCalculationMedia())),
                RequestPath = new PathString(Location.TaxCalculationMediaRoute()),
                EnableDirectoryBrowsing = true,
                StaticFileOptions =
                {
                    ContentTypeProvider =
                        provider, // Map all recognized files with a matching mapping, in the provider, to their MIME content types
                    OnPrepareResponse = ctx =>
                    {
                        // The tax calculation media folder is created by Global before this
                        // provider is built; PhysicalFileProvider would throw if it were missing.
                        ctx.Context.Response.Headers["Access-Control-Allow-Origin"] = "*";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowHeaders] =
                            "Origin, X-Requested-With, Content-Type, Accept";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowMethods] = "GET, HEAD";
                        ctx.Context.Response.Headers[HeaderNames.CacheControl] = "no-cache, must-revalidate";
                    }
                }
            });


            //shop logo
            app.UseFileServer(new FileServerOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppDb.path_root, Location.ShopLogo())),
                RequestPath = new PathString(Location.ShopLogoRoute()),
                EnableDirectoryBrowsing = true,
                StaticFileOptions =
                {
                    ContentTypeProvider =
                        provider, // Map all recognized files with a matching mapping, in the provider, to their MIME content types
                    OnPrepareResponse = ctx =>
                    {
                        // Shop logos are served from the Location.ShopLogo folder with the same
                        // GET/HEAD CORS and no-cache headers.
                        ctx.Context.Response.Headers["Access-Control-Allow-Origin"] = "*";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowHeaders] =
                            "Origin, X-Requested-With, Content-Type, Accept";
                        ctx.Context.Response.Headers[HeaderNames.AccessControlAllowMethods] = "GET, HEAD";
                        ctx.Context.Response.Headers[HeaderNames.CacheControl] = "no-cache, must-revalidate";
                    }
                }
            });


            // OrmLite's MySQL dialect uses this serializer to turn complex-typed properties into
            // text columns and back, so rows written and read after this point use JSON
            // data-contract format.
            MySqlDialect.Provider.StringSerializer = new JsonDataContractSerializer();


        }

        private static void Global()
        {
            // Created directly rather than resolved from the container, because Global is static
            // and runs outside any request scope; Read runs before anything below uses
            // AppDb.config.
            var config = new ConfigService();
            config.Read(false);
            Selroro.Bot.Core.Infrastructure.BotConfiguration.Init(AppDb.path_root);

            // Startup is aborted unless the FTP library reports a valid licence; the exception
            // propagates out of Configure.
            var licenseStatus = Limilabs.FTP.Licensing.LicenseHelper.GetLicenseStatus();
            if (licenseStatus != Limilabs.FTP.Licensing.LicenseStatus.Valid)
                throw new Exception("LicenseStatus is not OK");



            ServiceStack.Licensing.RegisterLicense(Selroro.Server.Infrastructure.AppSpace.ServicestackLicence);
            Selroro.HtmlToExcel.Excel.Converting.HtmlToExcel.SetLicenseCode(Selroro.Server.Infrastructure.AppSpace.HtmlToExceltLicence);

            // A Test deploy channel selects the test identity server; every other channel value
            // selects production.
            AppDb.IdentityServerUrl = config.Read(false).deploy_channel == DeployChannel.Test
                ? Selroro.Server.Infrastructure.AppSpace.IdentityServerTestUrl
                : Selroro.Server.Infrastructure.AppSpace.IdentityServerProductionUrl;

            AppDb.cash_drawer_code = MiscUtils.ProcessCashDrawerKickCode(AppDb.config.cash_drawer_code);
            AppDb.isx64 = MiscUtils.Is64Os();

            // Creating all necessary directories
            foreach (var path in new[] { Location.Xml(), Location.Ssor(), Location.Ssoc(), Location.Media(), Location.MediaCategory(), Location.MediaProduct(), Location.MediaTags(), Location.MediaUsers(), Location.MediaDevice(), Location.MediaShop(), Location.MediaCustomer(), Location.MediaReport(), Location.Download(), Location.Log(), Location.DsCache(), Location.IngenuityMobile(), Location.LogPos(), Location.LogKitchen(), Location.Resource(), Location.TaxCalculationMedia(), Location.LogGto(), Location.MediaCombo(), Location.MediaCombos() })
            {
                var p = Path.Join(AppDb.path_root, path);
                MiscUtils.CheckAndCreateDirectory(p);
            }

            // Delete directory that should not be there
            MiscUtils.DeleteDirectory(Location.Report());


            // Load logo
            var logoPath = AppDb.path_root + AppSpace.InvoicePath.Logo;
            // The logo is optional: when the file is absent, AppDb.logo is not assigned.
            // Bitmap(string) keeps the file open for as long as the bitmap lives.
            if (File.Exists(logoPath))
                AppDb.logo = new Bitmap(logoPath);

            // Init Localized text
            TranslationService.Init();

            // Init License module
            LicenseConfiguration.SetApiId(LicenseStore.GetSignedLicense(false).id.ToString());
            LicenseConfiguration.SetApiKey(LicenseStore.GetSignedLicense(false).api_key);
            LicenseConfiguration.SetServer("https://service.example/license/api/instance/");

            // Tags are attached to the current Sentry scope, so later events carry the client id
            // and the serialized AppDb.config.
            SentrySdk.ConfigureScope(scope =>
            {
                scope.SetTag("client_id", config.Read().client_id.ToString());
                scope.SetTag("settings", JsonConvert.SerializeObject(AppDb.config));
            });

            // Database initialisation runs on a new thread, so Global returns and the pipeline is
            // built while DB.Init may still be running. Threads created this way are foreground by
            // default and keep the process alive until they finish.
            var thread = new System.Threading.Thread(InitDatabase);
            thread.Start();
        }

        private static void InitDatabase()
        {
            // A ref argument must be definitely assigned before the call, so the message starts
            // empty; DB.Init receives it by reference.
            var errorMessage = string.Empty;
            DB.Init(ref errorMessage);
        }

        private void ConfigureSwagger(IServiceCollection services, string version, string title)
        {
            // NSwag runs ActionAccessFilterAttribute as an operation processor on each operation
            // while generating the Swagger document.
            services.AddSwaggerDocument(settings =>
            {
                settings.OperationProcessors.Add(
                    new ActionAccessFilterAttribute());
            });
        }

        #endregion

        /// <summary>
        /// Completes the JWT bearer options after AddJwtBearer has applied its defaults. Tokens
        /// must be RSA-signed with the public key from IdentityOptions, carry the fixed issuer and
        /// be within their lifetime; the audience is not checked. It also lets a token arrive in
        /// the access_token query string instead of the Authorization header, which SignalR browser
        /// transports use. PostConfigure runs for every named JwtBearerOptions instance, and the
        /// name is ignored.
        /// </summary>
        private sealed class JwtBearerConfigureService : IPostConfigureOptions<JwtBearerOptions>
        {
            private readonly IOptions<IdentityOptions> _identityOptions;

            public JwtBearerConfigureService(IOptions<IdentityOptions> identityOptions)
            {
                _identityOptions = identityOptions;
            }

            public void PostConfigure(string name, JwtBearerOptions options)
            {
                var rsa = RSA.Create();
                var publicKey = Selroro.Identity.TypeConverterExtension.ToByteArray(_identityOptions.Value.PublicKey);
                // The bytes must be a DER-encoded SubjectPublicKeyInfo; otherwise
                // ImportSubjectPublicKeyInfo throws a CryptographicException, which surfaces the
                // first time the bearer options are built.
                rsa.ImportSubjectPublicKeyInfo(publicKey, out _);

                // Adds error detail to the WWW-Authenticate header of 401 responses, so clients
                // can see why a token was rejected.
                options.IncludeErrorDetails = true;
                // Lifetime validation checks exp and nbf with the library's default clock skew of
                // five minutes. With ValidateAudience false, any aud value is accepted.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = true,
                    ValidateLifetime = true,
                    ValidateAudience = false,
                    ValidateIssuerSigningKey = true,
                    ValidIssuer = "https://identity.example",
                    IssuerSigningKey = new RsaSecurityKey(rsa)
                };
                options.Events = new JwtBearerEvents
                {
                    OnMessageReceived = context =>
                    {
                        // Applies to every request, not only the hub path. When the query value is
                        // empty, Token stays unset and the handler falls back to the Authorization
                        // header.
                        var accessToken = context.Request.Query["access_token"];
                        if (!string.IsNullOrEmpty(accessToken))
                            context.Token = accessToken;
                        return Task.CompletedTask;
                    }
                };
            }
        }

    }
}
