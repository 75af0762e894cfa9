/*
 * Given a front-office account identity, the code finds the back-office record that account is
 * associated with and returns the back-office system's reportlet for that record.
 * ValidateConfiguration and ApplyConfiguration both check the configured chain of applications,
 * entities, associations and reportlets through ValidateContextObjects. Only ApplyConfiguration
 * then caches references to the front-office Accounts entity, its associations and queries, and
 * the back-office reportlet group. ViewBackOfficeReportlet and GetCompositeReportletTemplate read
 * those cached fields, so ApplyConfiguration must succeed before either is called.
 */
using System;
using System.Globalization;

using AIS2.Adapter.Data;

using AIS2.Adapter.Integration;
using AIS2.Adapter.Integration.Data;
using AIS2.Adapter.Integration.Runtime;
using AIS2.Adapter.Integration.Runtime.Context;
using AIS2.Adapter.Integration.UI;

using FrontOffice.Adapter;
using FrontOffice.Adapter.Entities.Account;
using FrontOffice.Adapter.Entities.Account.Association;

namespace BackOfficeFrontOfficeCompositeReportlets
{
	#region [ public class AccountAssociationCompositeReportlet : CompositeReportletBase ]

	[ComponentAttribute("AccountAssociationCompositeReportlet")]
	public class AccountAssociationCompositeReportlet : CompositeReportletBase, IConfiguration
	{
		/// <summary>
		/// Starts as a default config object, which GetConfiguration returns until
		/// ApplyConfiguration replaces it with a validated one.
		/// </summary>
		private AccountAssociationCompositeReportletConfig config;
		/// <summary>
		/// This field and the three below stay null until ApplyConfiguration resolves them from the
		/// collaboration.
		/// </summary>
		private Accounts accounts;
		private AccountAssociations accountAssociations;
		private AccountAssociationQueries accountAssociationQueries;
		private ReportletBase backOfficeReportlet;

		public AccountAssociationCompositeReportlet(CollaborationBase collaboration) :
			base(collaboration)
		{
			config = new AccountAssociationCompositeReportletConfig();
			accounts = null;
			accountAssociations = null;
			accountAssociationQueries = null;
			backOfficeReportlet = null;
		}

		public override AisDocument GetCompositeReportletTemplate(string compositeReportletName)
		{
			// input validation
			if (null == compositeReportletName)
			{
				throw new ArgumentNullException("compositeReportletName");
			}
			
			// locate template
			AisDocument document;

			// "ViewBackOfficeReportlet" is the only accepted name, and it matches the integration
			// method below; any other name throws.
			switch (compositeReportletName)
			{
				case "ViewBackOfficeReportlet":
					// Uses the back-office template for the configured reportlet name, so it needs
					// ApplyConfiguration to have set the reportlet group.
					document = BackOfficeReportlet.GetReportletTemplate(BackOfficeReportletName);
					break;
				default:
					string formatString = "Unknown composite reportlet name '{0}'.";
					string message = string.Format(formatString, compositeReportletName); 
					throw new ArgumentException(message, "compositeReportletName");
			}

			// ready!
			return document;
		}

		#region [ Integration Methods ]

		/// <summary>
		/// Returns the Backoffice Reportlet for a Account.
		/// </summary>
		[IntegrationMethodAttribute()]
		public AisDocument ViewBackOfficeReportlet(Identity accountId)
		{
			// Check Input
			if (null == accountId)
			{
				throw new ArgumentNullException("accountId");
			}
			// Only identities issued by the front-office Accounts provider are mapped; an identity
			// from any other provider is rejected instead of being looked up.
			if (!Accounts.IdentityProvider.Equals(accountId.Provider))
			{
				throw new ArgumentException("Invalid identity provider", "accountId");
			}

			// Get the mapped BackOffice id from the Association
			Identity backOfficeId = MapToBackOfficeId(accountId);
			// An account with no back-office association yields null rather than an exception.
			if (null == backOfficeId)
			{
				return null;
			}

			// Get the Reportlet
			AisDocument document = BackOfficeReportlet.GetReportlet(BackOfficeReportletName, new object[] { backOfficeId });

			// Ready!
			return document;
		}

		#endregion

		#region [ IConfiguration Interface Implementation ]

		object IConfiguration.GetConfiguration()
		{
			return config;
		}

		/// <summary>
		/// Makes the same checks as ApplyConfiguration but reports failure as false instead of
		/// throwing.
		/// </summary>
		bool IConfiguration.ValidateConfiguration(object configuration)
		{
			// Validate input arguments
			if (null == configuration)
			{
				return false;
			}

			// Check if we can convert the object
			AccountAssociationCompositeReportletConfig config = configuration as AccountAssociationCompositeReportletConfig;
			if (null == config)
			{
				return false;
			}

			// Check if the contexts are valid
			string message;
			// The reason text is discarded here; only ApplyConfiguration puts it into its
			// exception message.
			if (!ValidateContextObjects(config, out message))
			{
				return false;
			}
			
			// Done!
			return true;
		}

		/// <summary>
		/// Validation runs before any field is assigned, so invalid input throws and leaves the
		/// earlier configuration in place.
		/// </summary>
		void IConfiguration.ApplyConfiguration(object configuration)
		{
			// Validate input arguments
			if (null == configuration)
			{
				throw new ArgumentNullException();
			}

			// Convert configuration
			AccountAssociationCompositeReportletConfig config = configuration as AccountAssociationCompositeReportletConfig;
			if (null == config)
			{
				throw new ArgumentException("Invalid configuration object type");
			}

			// Check if the contexts are valid
			string message;
			if (!ValidateContextObjects(config, out message))
			{
				string formatString = "Invalid configuration data. (Reason: '{0}')";
				string errorMessage = string.Format(formatString, message);
				throw new ArgumentException(errorMessage);
			}

			// Apply configuration to adapter
			this.config = config;

			// get references
			FrontOfficeAdapter frontOfficeAdapter = (FrontOfficeAdapter) Collaboration.Applications[config.FrontOfficeApplicationName];
			// These direct casts repeat the lookups ValidateContextObjects already type-checked
			// with "as", so they match the types found there.
			accounts = (Accounts) frontOfficeAdapter.Entities["Accounts"];
			accountAssociations = (AccountAssociations) accounts.Associations["AccountAssociations"];
			accountAssociationQueries = (AccountAssociationQueries) accountAssociations.Queries["AccountAssociationQueries"];
			AdapterBase backOfficeAdapter = Collaboration.Applications[config.BackOfficeApplicationName];
			EntityBase backOfficeEntity = backOfficeAdapter.Entities[config.BackOfficeEntityName];
			// Only the reportlet group is cached; the reportlet inside it is picked by name from
			// config on each call.
			backOfficeReportlet = backOfficeEntity.Reportlets[config.BackOfficeReportletGroupName];
		}

		/// <summary>
		/// Exposes one property page, titled "Configuration", for editing this config.
		/// </summary>
		PropertyPageDescription[] IConfiguration.GetPropertyPageDescriptions()
		{
			PropertyPageDescription[] result = new PropertyPageDescription[]
				{
					new PropertyPageDescription
						(
							"Configuration",
                            typeof(AccountAssociationCompositeReportletPropertyPage1)
						)
				};
			return result;
		}

		#endregion

		#region [ IDisposable Interface Implementation ]

		/// <summary>
		/// No resources are held, so there is nothing to release.
		/// </summary>
		public override void Dispose()
		{
		}

		#endregion

		#region [ Private Properties ]

		private Accounts Accounts
		{
			get
			{
				return accounts;
			}
		}

		private AccountAssociations AccountAssociations
		{
			get 
			{ 
				return accountAssociations; 
			}
		}

		private AccountAssociationQueries AccountAssociationQueries
		{
			get 
			{ 
				return accountAssociationQueries; 
			}
		}

		private ReportletBase BackOfficeReportlet
		{
			get 
			{ 
				return backOfficeReportlet; 
			}
		}

		private string BackOfficeReportletName
		{
			get 
			{ 
				// Read from the current config on each call, so it follows whatever
				// ApplyConfiguration last stored.
				return config.BackOfficeReportletName; 
			}
		}

		private CollaborationBase Collaboration
		{
			get 
			{ 
				// The collaboration is the Parent given to the base class by the constructor.
				return Parent; 
			}
		}

		#endregion

		#region [ Private Helpers ]

		private Identity MapToBackOfficeId(Identity accountId)
		{
			AccountAssociationDocument association;

			// Only the first association returned for this account and back-office application is
			// used; any further rows are ignored.
			IteratorBase iterator = AccountAssociationQueries.ListReferencedFromAccountForBackOffice(accountId, config.BackOfficeApplicationName);
			if (!iterator.Read())
			{
				return null;
			}

			Identity associationId = iterator.Identity;
			association = (AccountAssociationDocument) AccountAssociations.GetDocument(associationId);

			// The association stores the target provider as an application name plus an identity
			// name, and stores the raw value separately; these are rebuilt into a typed Identity.
			IdentityProviderName identityProviderName = new IdentityProviderName
				(association.IdentityApplicationName, association.IdentityName);
			IIdentityProvider provider = Collaboration.GetIdentityProvider(identityProviderName);
			// Converts the stored value to the provider's value type with invariant culture; for
			// example, if the stored value is the string "42" and the provider type is Int32, the
			// result is the integer 42.
			object value = Convert.ChangeType
				(association.IdentityValue, provider.IdentityValueType, CultureInfo.InvariantCulture);
			Identity result = new Identity(provider, value);
			return result;
		}

		/// <summary>
		/// Walks the same chain ApplyConfiguration later follows, one link at a time, and stops at
		/// the first missing or wrongly typed object with a message naming that link.
		/// </summary>
		public bool ValidateContextObjects(AccountAssociationCompositeReportletConfig config, out string message)
		{
			// get references to context objects
			FrontOfficeAdapter frontOfficeAdapter = Collaboration.Applications[config.FrontOfficeApplicationName] as FrontOfficeAdapter;
			if (null == frontOfficeAdapter)
			{
				message = "Invalid FrontOffice application.";
				return false;
			}
			// The "as Accounts" cast means a missing entity and an entity of the wrong type both
			// fail with the same message.
			EntityBase frontOfficeAccounts = frontOfficeAdapter.Entities["Accounts"] as Accounts;
			if (null == frontOfficeAccounts)
			{
				message = "Invalid FrontOffice entity.";
				return false;
			}
			AssociationBase frontOfficeAccountAssociations = frontOfficeAccounts.Associations["AccountAssociations"] as AccountAssociations;
			if (null == frontOfficeAccountAssociations)
			{
				message = "Invalid FrontOffice association.";
				return false;
			}
			QueryBase frontOfficeAccountAssociationQueries = frontOfficeAccountAssociations.Queries["AccountAssociationQueries"] as AccountAssociationQueries;
			if (null == frontOfficeAccountAssociationQueries)
			{
				message = "Invalid FrontOffice association query.";
				return false;
			}
			AdapterBase backOfficeAdapter = Collaboration.Applications[config.BackOfficeApplicationName];
			if (null == backOfficeAdapter)
			{
				message = "Unknown BackOffice application.";
				return false;
			}
			EntityBase backOfficeEntity = backOfficeAdapter.Entities[config.BackOfficeEntityName];
			if (null == backOfficeEntity)
			{
				message = "Unknown BackOffice entity.";
				return false;
			}
			ReportletBase backOfficeReportlet = backOfficeEntity.Reportlets[config.BackOfficeReportletGroupName];
			if (null == backOfficeReportlet)
			{
				message = "Unknown BackOffice reportlet group.";
				return false;
			}
			IIntegrationMethodContext backOfficeReportletContext = backOfficeReportlet.Context.IntegrationMethodContexts[config.BackOfficeReportletName];
			if (null == backOfficeReportletContext)
			{
				message = "Unknown BackOffice reportlet.";
				return false;
			}
			// The named back-office reportlet method must declare exactly two integration
			// parameters, and the second must be of type Identity.
			if (2 != backOfficeReportletContext.IntegrationParameterContexts.Count ||
				!typeof(Identity).Equals(backOfficeReportletContext.IntegrationParameterContexts[1].Type))
			{
				message = "Invalid BackOffice reportlet.";
				return false;
			}

			// ready
			message = "";

			// On success the message is an empty string, not null.
			return true;
		}

		#endregion
	}
	#endregion
}
