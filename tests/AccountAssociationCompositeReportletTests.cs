/*
 * Tests that drive AccountAssociationCompositeReportlet the way the host does. xUnit runs the
 * constructor before each test, so every test starts from the same collaboration: front office and
 * back office adapters, customers 7 and 8, and one association row linking account A1 to customer
 * 7. Tests either call the IConfiguration members and ValidateContextObjects directly, or open the
 * PropertyPage dialog and set its combo boxes by control name, where each selection fills the next
 * box. Config() gives a valid five-name chain, and the error tests change one link of it at a
 * time.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using AIS2.Adapter.Data;
using AIS2.Adapter.Integration;
using AIS2.Adapter.Integration.UI;

using BackOffice.Adapter;
using BackOfficeFrontOfficeCompositeReportlets;
using FrontOffice.Adapter;
using FrontOffice.Adapter.Entities.Account.Association;

using Xunit;

namespace BackOfficeFrontOfficeCompositeReportlets.Tests
{
	/// <summary>
	/// Joins the plug-in as the host does: a collaboration of both applications, the reportlet made
	/// with it, configured through IConfiguration or in its page inside the host's dialog.
	/// </summary>
	public class AccountAssociationCompositeReportletTests
	{
		private readonly CollaborationBase collaboration = new CollaborationBase();
		private readonly FrontOfficeAdapter frontOffice = new FrontOfficeAdapter("FrontOffice", "Front Office");
		private readonly BackOfficeAdapter backOffice = new BackOfficeAdapter("BackOffice", "Back Office");
		private readonly AccountAssociations associations;
		private readonly AccountAssociationCompositeReportlet reportlet;

		public AccountAssociationCompositeReportletTests()
		{
			collaboration.Applications.Add(frontOffice);
			collaboration.Applications.Add(backOffice);
			Customers customers = (Customers) backOffice.Entities["Customers"];
			customers.Records.Add(7, "Contoso");
			customers.Records.Add(8, "Fabrikam");
			// Kept in a field so tests can add more rows after construction.
			associations = (AccountAssociations) frontOffice.Entities["Accounts"].Associations["AccountAssociations"];
			// The linked value is the text "7", while Customers keys its records by int, so the
			// reportlet has to reach record 7 from that string.
			associations.Add(Account("A1"), "BackOffice", "Customers", "7");
			reportlet = new AccountAssociationCompositeReportlet(collaboration);
		}

		#region [ Jobs ]

		[Fact]
		public void PageListsTheApplicationsFillsTheChainAndOkAppliesTheFiveNames()
		{
			// A second application whose class derives from FrontOfficeAdapter; the expected lists
			// show it only among the back office choices.
			collaboration.Applications.Add(new DerivedFrontOfficeAdapter());
			using (PropertyPage page = OpenPage())
			{
				Assert.Equal(new object[] { "Front Office" }, Items(page, "cbxFrontOfficeApplicationName"));
				Assert.Equal(new object[] { "Back Office", "Derived Front Office" }, Items(page, "cbxBackOfficeApplicationName"));
				// The entity box stays empty until a back office application is selected.
				Assert.Empty(Items(page, "cbxBackOfficeEntity"));

				Box(page, "cbxFrontOfficeApplicationName").SelectedIndex = 0;
				Box(page, "cbxBackOfficeApplicationName").SelectedIndex = 0;
				Assert.Equal(new object[] { "Customers" }, Items(page, "cbxBackOfficeEntity"));
				Box(page, "cbxBackOfficeEntity").SelectedIndex = 0;
				Assert.Equal(new object[] { "Customer Reportlets" }, Items(page, "cbxBackOfficeReportletGroup"));
				Box(page, "cbxBackOfficeReportletGroup").SelectedIndex = 0;
				Assert.Equal(new object[] { "ViewCustomer" }, Items(page, "cbxBackOfficeReportlet"));
				Box(page, "cbxBackOfficeReportlet").SelectedIndex = 0;
				((Button) page.Controls.Find("btnOK", true)[0]).PerformClick();
				Assert.False(page.Visible);
			}

			AccountAssociationCompositeReportletConfig config = (AccountAssociationCompositeReportletConfig) Configuration.GetConfiguration();
			Assert.Equal(new[] { "FrontOffice", "BackOffice", "Customers", "CustomerReportlets", "ViewCustomer" },
				new[] { config.FrontOfficeApplicationName, config.BackOfficeApplicationName, config.BackOfficeEntityName, config.BackOfficeReportletGroupName, config.BackOfficeReportletName });
			// A1 leads to its association row, then to record 7, then to that record's document.
			Assert.Contains("Contoso", reportlet.ViewBackOfficeReportlet(Account("A1")).OuterXml);
		}

		[Fact]
		public void ValidConfigurationIsValidatedAndApplied()
		{
			AccountAssociationCompositeReportletConfig config = Config();
			string message;
			Assert.True(reportlet.ValidateContextObjects(config, out message));
			// Success gives an empty message rather than null.
			Assert.Equal("", message);
			Assert.True(Configuration.ValidateConfiguration(config));
			Configuration.ApplyConfiguration(config);
			// GetConfiguration returns the very object that was applied.
			Assert.Same(config, Configuration.GetConfiguration());
		}

		[Fact]
		public void LinkedAccountGivesTheBackOfficeDocumentOfItsRecord()
		{
			Configuration.ApplyConfiguration(Config());
			// GetReportlet finds the [IntegrationMethod] named ViewBackOfficeReportlet through
			// ComponentContext and invokes it with this argument array.
			AisDocument document = reportlet.GetReportlet("ViewBackOfficeReportlet", new object[] { Account("A1") });
			Assert.Equal("<Customer><Id>7</Id><Name>Contoso</Name></Customer>", document.OuterXml);
		}

		[Fact]
		public void TemplateComesFromTheBackOfficeReportlet()
		{
			Configuration.ApplyConfiguration(Config());
			Assert.Equal("<Customer><Id /><Name /></Customer>", reportlet.GetReportletTemplate("ViewBackOfficeReportlet").OuterXml);
			// Only the composite's own reportlet name is accepted; the back office name is not.
			Assert.Throws<ArgumentException>(() => reportlet.GetCompositeReportletTemplate("ViewCustomer"));
		}

		#endregion

		#region [ Rules and error paths ]

		[Fact]
		public void ValidateContextObjectsNamesTheFirstLinkThatFails()
		{
			// Each call changes one link of a valid chain, and the message names the first check
			// that fails. "BackOffice" exists but is not accepted as the front office application.
			AssertInvalid("Invalid FrontOffice application.", config => config.FrontOfficeApplicationName = "BackOffice");
			AssertInvalid("Unknown BackOffice application.", config => config.BackOfficeApplicationName = "Nothing");
			AssertInvalid("Unknown BackOffice entity.", config => config.BackOfficeEntityName = "Nothing");
			AssertInvalid("Unknown BackOffice reportlet group.", config => config.BackOfficeReportletGroupName = "Nothing");
			AssertInvalid("Unknown BackOffice reportlet.", config => config.BackOfficeReportletName = "Nothing");
			// ByName takes a string and ByTwo takes two identities; both are rejected as the
			// configured reportlet.
			backOffice.Entities["Customers"].Reportlets.Add(new MixedReportlets());
			AssertInvalid("Invalid BackOffice reportlet.", config => { config.BackOfficeReportletGroupName = "MixedReportlets"; config.BackOfficeReportletName = "ByName"; });
			AssertInvalid("Invalid BackOffice reportlet.", config => { config.BackOfficeReportletGroupName = "MixedReportlets"; config.BackOfficeReportletName = "ByTwo"; });

			// These removals build on each other: queries first, then associations, then entities,
			// so each step exposes a check that comes earlier.
			EntityBase accounts = frontOffice.Entities["Accounts"];
			accounts.Associations[0].Queries.Clear();
			AssertInvalid("Invalid FrontOffice association query.", config => { });
			accounts.Associations.Clear();
			AssertInvalid("Invalid FrontOffice association.", config => { });
			frontOffice.Entities.Clear();
			AssertInvalid("Invalid FrontOffice entity.", config => { });
		}

		[Fact]
		public void InvalidConfigurationIsTurnedDownAndTheAppliedOneKept()
		{
			AccountAssociationCompositeReportletConfig applied = Config();
			Configuration.ApplyConfiguration(applied);
			AccountAssociationCompositeReportletConfig invalid = Config();
			invalid.BackOfficeEntityName = "Nothing";

			Assert.False(Configuration.ValidateConfiguration(invalid));
			// A null or wrongly typed configuration makes validation return false, whereas
			// ApplyConfiguration throws for the same input.
			Assert.False(Configuration.ValidateConfiguration(null));
			Assert.False(Configuration.ValidateConfiguration("configuration"));
			ArgumentException e = Assert.Throws<ArgumentException>(() => Configuration.ApplyConfiguration(invalid));
			// The reason text from ValidateContextObjects is embedded in the exception message.
			Assert.Equal("Invalid configuration data. (Reason: 'Unknown BackOffice entity.')", e.Message);
			Assert.Throws<ArgumentNullException>(() => Configuration.ApplyConfiguration(null));
			Assert.Throws<ArgumentException>(() => Configuration.ApplyConfiguration("configuration"));

			// Failed applies leave the earlier configuration in force.
			Assert.Same(applied, Configuration.GetConfiguration());
			Assert.Contains("Contoso", reportlet.ViewBackOfficeReportlet(Account("A1")).OuterXml);
		}

		[Fact]
		public void ViewBackOfficeReportletChecksTheIdentityAndUsesTheFirstLink()
		{
			Configuration.ApplyConfiguration(Config());
			Assert.Throws<ArgumentNullException>(() => reportlet.ViewBackOfficeReportlet(null));
			// The value matches an account, but the provider belongs to Customers, so the identity
			// is rejected.
			Identity customer = new Identity(backOffice.Entities["Customers"].IdentityProvider, "A1");
			Assert.Throws<ArgumentException>(() => reportlet.ViewBackOfficeReportlet(customer));
			// An account with no association row gives null, not an exception.
			Assert.Null(reportlet.ViewBackOfficeReportlet(Account("A2")));

			// Two rows for A3, to customer 8 and then 7; the expected name belongs to customer 8,
			// the first row added, which matches the query's order of addition.
			associations.Add(Account("A3"), "BackOffice", "Customers", "8");
			associations.Add(Account("A3"), "BackOffice", "Customers", "7");
			Assert.Contains("Fabrikam", reportlet.ViewBackOfficeReportlet(Account("A3")).OuterXml);
		}

		[Fact]
		public void PageRestoresTheSavedSelections()
		{
			Configuration.ApplyConfiguration(Config());
			using (PropertyPage page = OpenPage())
			{
				// The boxes hold display names, while the applied configuration stores internal
				// names.
				Assert.Equal(new object[] { "Front Office", "Back Office", "Customers", "Customer Reportlets", "ViewCustomer" },
					new[] { "cbxFrontOfficeApplicationName", "cbxBackOfficeApplicationName", "cbxBackOfficeEntity", "cbxBackOfficeReportletGroup", "cbxBackOfficeReportlet" }
						.Select(name => Box(page, name).SelectedItem));
			}
		}

		[Fact]
		public void PageOffersOnlyReportletsOfOneIdentity()
		{
			backOffice.Entities["Customers"].Reportlets.Add(new MixedReportlets());
			using (PropertyPage page = OpenPage())
			{
				Box(page, "cbxBackOfficeApplicationName").SelectedIndex = 0;
				Box(page, "cbxBackOfficeEntity").SelectedIndex = 0;
				// Index 1 is MixedReportlets, because Customers adds CustomerReportlets in its
				// constructor. NotIntegration lacks the attribute, and ByName and ByTwo have the
				// wrong parameters, so only ByIdentity is offered.
				Box(page, "cbxBackOfficeReportletGroup").SelectedIndex = 1;
				Assert.Equal(new object[] { "ByIdentity" }, Items(page, "cbxBackOfficeReportlet"));
			}
		}

		#endregion

		#region [ Helpers ]

		/// <summary>
		/// The reportlet is typed as IConfiguration so its configuration members are called through
		/// the interface, as the host calls them.
		/// </summary>
		private IConfiguration Configuration
		{
			get
			{
				return reportlet;
			}
		}

		/// <summary>
		/// The identity carries the Accounts provider with a string value, matching how the
		/// association rows store accounts.
		/// </summary>
		private Identity Account(string id)
		{
			return new Identity(frontOffice.Entities["Accounts"].IdentityProvider, id);
		}

		private static AccountAssociationCompositeReportletConfig Config()
		{
			AccountAssociationCompositeReportletConfig config = new AccountAssociationCompositeReportletConfig();
			config.FrontOfficeApplicationName	= "FrontOffice";
			config.BackOfficeApplicationName	= "BackOffice";
			config.BackOfficeEntityName			= "Customers";
			config.BackOfficeReportletGroupName	= "CustomerReportlets";
			config.BackOfficeReportletName		= "ViewCustomer";
			return config;
		}

		private void AssertInvalid(string expected, Action<AccountAssociationCompositeReportletConfig> change)
		{
			AccountAssociationCompositeReportletConfig config = Config();
			change(config);
			string message;
			Assert.False(reportlet.ValidateContextObjects(config, out message));
			Assert.Equal(expected, message);
		}

		private PropertyPage OpenPage()
		{
			// Uses the first page description, as the host does. Show rather than ShowDialog lets
			// the test keep running while the form loads and raises OnInitializeFormEvent; the
			// caller disposes the page.
			PropertyPage page = new PropertyPage(reportlet, Configuration.GetConfiguration(), Configuration.GetPropertyPageDescriptions()[0]);
			page.Show();
			return page;
		}

		private static ComboBox Box(Control page, string name)
		{
			// Searches child controls, because the combo boxes sit inside the page control rather
			// than directly on the form.
			return (ComboBox) page.Controls.Find(name, true)[0];
		}

		private static object[] Items(Control page, string name)
		{
			return Box(page, name).Items.Cast<object>().ToArray();
		}

		private class DerivedFrontOfficeAdapter : FrontOfficeAdapter
		{
			/// <summary>
			/// Same adapter contents under a different name, so only its type and name distinguish
			/// it in the lists.
			/// </summary>
			public DerivedFrontOfficeAdapter() : base("DerivedFrontOffice", "Derived Front Office")
			{
			}
		}

		/// <summary>
		/// Integration methods of several shapes; only ByIdentity runs for one identity.
		/// </summary>
		private class MixedReportlets : ReportletBase
		{
			/// <summary>
			/// Not attached to any entity until a test adds it to Customers.
			/// </summary>
			public MixedReportlets() : base("MixedReportlets", "Mixed Reportlets")
			{
			}

			[IntegrationMethod()]
			public AisDocument ByName(string name) { return null; }

			[IntegrationMethod()]
			public AisDocument ByIdentity(Identity id) { return null; }

			[IntegrationMethod()]
			public AisDocument ByTwo(Identity first, Identity second) { return null; }

			public AisDocument NotIntegration(Identity id) { return null; }

			public override AisDocument GetReportletTemplate(string name) { return null; }
		}

		#endregion
	}
}
