// The start: a short example that does the integration host's part. It builds a collaboration of
// the front office and back office stand-ins, creates the [Component] with it, opens the host's
// configuration dialog on it and, after OK, reports the accounts named on the command line.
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

namespace Example
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			// the collaboration: accounts A1 to A3 linked to customers 1 to 3, A4 without a link
			FrontOfficeAdapter frontOffice = new FrontOfficeAdapter("FrontOffice", "Front Office");
			BackOfficeAdapter backOffice = new BackOfficeAdapter("BackOffice", "Back Office");
			CollaborationBase collaboration = new CollaborationBase();
			collaboration.Applications.Add(frontOffice);
			collaboration.Applications.Add(backOffice);

			EntityBase accounts = frontOffice.Entities["Accounts"];
			AccountAssociations associations = (AccountAssociations) accounts.Associations["AccountAssociations"];
			Customers customers = (Customers) backOffice.Entities["Customers"];
			string[] names = { "Contoso", "Fabrikam", "Northwind" };
			for (int i = 1; i <= names.Length; i++)
			{
				customers.Records.Add(i, names[i - 1]);
				associations.Add(new Identity(accounts.IdentityProvider, "A" + i), backOffice.Name, customers.Name, i.ToString());
			}

			// the host creates each [Component] with the collaboration
			Type componentType = typeof(AccountAssociationCompositeReportlet).Assembly.GetTypes()
				.First(type => type.IsDefined(typeof(ComponentAttribute), false));
			CompositeReportletBase component = (CompositeReportletBase) Activator.CreateInstance(componentType, collaboration);
			IConfiguration configuration = (IConfiguration) component;

			using (PropertyPage dialog = new PropertyPage(component, configuration.GetConfiguration(), configuration.GetPropertyPageDescriptions()[0]))
			{
				if (DialogResult.OK != dialog.ShowDialog())
				{
					return 0;
				}
			}

			Console.WriteLine("Template: " + component.GetReportletTemplate("ViewBackOfficeReportlet").OuterXml);
			foreach (string accountId in args)
			{
				AisDocument document = component.GetReportlet("ViewBackOfficeReportlet", new object[] { new Identity(accounts.IdentityProvider, accountId) });
				Console.WriteLine(null == document
					? "Account " + accountId + " has no back office link."
					: "Account " + accountId + ": " + document.OuterXml);
			}
			component.Dispose();
			return 0;
		}
	}
}
