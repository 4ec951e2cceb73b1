/*
 * Builds the app's dependency graph in a Funq container and exposes it through Resolve. A platform
 * subclass adds device-specific registrations in PlatformInitialize. Initialize then registers
 * factory lambdas for settings, session, data access, API services, domain services and the
 * higher-level systems. Factories run only when a type is resolved, so order inside Initialize
 * does not matter, but Initialize must finish before Resolve is used.
 */
using Flamingo.Common.Device;
using Flamingo.Common.Facades;
using Flamingo.Common.Services.Auth;
using Funq;
using Flamingo.Common.Settings;
using Flamingo.Common.Contacts;
using PhoneNumbers;
using Flamingo.Common.Notifications;
using Flamingo.Common.Services.Messaging;
using Flamingo.Common.MessageProcessing;
using Flamingo.Data.DAL;
using Network;
using Network.Api;
using Network.Http;
using Network.Services;
using Flamingo.Common.Systems;
using Flamingo.Data.DL;
using Flamingo.Common.Services.Interests;
using Flamingo.Common.Services.Relationships;
using Flamingo.Common.Services.Push;
using Flamingo.Common.Services.Dashboard;
using Flamingo.Common.Analytics.GoogleAnalytics;


namespace Flamingo.Common
{
	public abstract class Bootstrapper 
	{
		protected Bootstrapper()
		{

		}

		private readonly Container _container = new Container();

		/// <summary>
		/// Runs before the shared registrations. It must register the types that the factories
		/// below resolve but Initialize never registers, such as IKeyValueStorage, FlamingoDB,
		/// IDeviceInfo, RequestFacade, IContactsProvider and ILocalNotificationProvider.
		/// </summary>
		protected abstract void PlatformInitialize(Container container);


		public virtual void Initialize()
		{
			NetworkConfig.SetStage("flamingo-app");

			PlatformInitialize(_container);

			// Registers an existing instance rather than a factory, so each resolve of
			// PhoneNumberUtil yields the object obtained here.
			_container.Register(PhoneNumberUtil.GetInstance());

			_container.Register<AppSettings>(c => new AppSettings(c.Resolve<IKeyValueStorage>()));
			_container.Register<Session>(c => new Session(c.Resolve<AppSettings>()));
			// ISession has no factory of its own; it delegates to the Session registration, so
			// consumers of ISession get whatever the Session factory produces.
			_container.Register<ISession>(c => c.Resolve<Session>());

			_container.Register(c => new DataProvider(c.Resolve<FlamingoDB>()));


			//facades
			_container.Register(c => new AuthFacade(c.Resolve<AppSettings>(), c.Resolve<AuthService>(), c.Resolve<Session>()));


			//api services
			_container.Register(c => new BaseApiService());
			// Each API service below takes this handler, which is built around BaseApiService, so
			// they all share one bad-response path.
			_container.Register<IBadResponseHandler>(c => new ServerErrorHandler(c.Resolve<BaseApiService>()));

			_container.Register(c => new AuthorizationApiService(c.Resolve<IBadResponseHandler>()));
			_container.Register(c => new MessagingApiService(c.Resolve<IBadResponseHandler>()));
			_container.Register(c => new InterestsApiService(c.Resolve<IBadResponseHandler>()));
			_container.Register(c => new RelationshipsApiService(c.Resolve<IBadResponseHandler>()));
			_container.Register(c => new PushApiService(c.Resolve<IBadResponseHandler>()));
			_container.Register(c => new DashboardApiService(c.Resolve<IBadResponseHandler>()));

			//services
			_container.Register(c => new AuthService(c.Resolve<AuthorizationApiService>(), c.Resolve<IDeviceInfo>()));
			_container.Register(c => new MessagingService(c.Resolve<ISession>(), c.Resolve<MessagingApiService>())); 
			_container.Register(c => new InterestsService(c.Resolve<ISession>(), c.Resolve<InterestsApiService>()));
			_container.Register(c => new RelationshipsService(c.Resolve<ISession>(), c.Resolve<RelationshipsApiService>()));
			_container.Register(c => new PushService(c.Resolve<PushApiService>()));
			_container.Register(c => new DashboardService(c.Resolve<ISession>(), c.Resolve<DashboardApiService>()));


			_container.Register(c => new MessageQueue(c.Resolve<AuthFacade>()));
			// Resolves EncryptionKeyProvider, which is registered just after this line; that is
			// valid because the lambda only runs at resolve time.
			_container.Register<IMessageProcessingProvider>(c => new MessageProcessingProvider(c.Resolve<MessageQueue>(), c.Resolve<MessagingService>(), c.Resolve<EncryptionKeyProvider>(), c.Resolve<MessageEncryptionProvider>()));
			// Depends on MessagesSystem, which needs RelationshipSystem in turn, so resolving the
			// processing provider also builds that chain.
			_container.Register(c => new EncryptionKeyProvider(c.Resolve<MessageQueue>(), c.Resolve<MessagesSystem>()));

			_container.Register(c => new InterestsSystem(c.Resolve<InterestsService>(), c.Resolve<RequestFacade>(), c.Resolve<Session>(), c.Resolve<IAnalyticsService>()));

			_container.Register(c => new RelationshipSystem(c.Resolve<RelationshipsService>(), c.Resolve<RequestFacade>(), c.Resolve<AppSettings>(), c.Resolve<PhoneNumberUtil>(), c.Resolve<IContactsProvider>(), c.Resolve<DataProvider>(), c.Resolve<Session>()));

			_container.Register(c => new MessagesSystem(c.Resolve<MessagingService>(), c.Resolve<RequestFacade>(), c.Resolve<AppSettings>(), c.Resolve<MessageEncryptionProvider>(), c.Resolve<DataProvider>(), c.Resolve<RelationshipSystem>(), c.Resolve<ILocalNotificationProvider>()));
			_container.Register(c => new NotificationSystem());
			_container.Register(c => new UserNotesSystem(c.Resolve<DataProvider>()));
		}

		/// <summary>
		/// Delegates to the container. Call it only after Initialize, or the requested type has no
		/// registration.
		/// </summary>
		public T Resolve<T>()
		{
			return _container.Resolve<T>();
		}
	}
}
