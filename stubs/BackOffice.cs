// Stand-in for a back office application's adapter, which is not to be had here: one entity whose
// records live in memory, and one reportlet group that reports a record.
using System;
using System.Collections.Generic;
using System.Globalization;

using AIS2.Adapter.Data;
using AIS2.Adapter.Integration;

namespace BackOffice.Adapter
{
	public class BackOfficeAdapter : AdapterBase
	{
		public BackOfficeAdapter(string name, string displayName) : base(name, displayName)
		{
			Entities.Add(new Customers(this));
		}
	}

	/// <summary>
	/// The customers; their identity values are integers, and Records maps each to its name.
	/// </summary>
	public class Customers : EntityBase
	{
		public Customers(AdapterBase application) : base(application, "Customers", "Customers", typeof(int))
		{
			Records = new Dictionary<int, string>();
			Reportlets.Add(new CustomerReportlets(this));
		}

		public Dictionary<int, string> Records { get; private set; }
	}

	public class CustomerReportlets : ReportletBase
	{
		private readonly Customers customers;

		public CustomerReportlets(Customers customers) : base("CustomerReportlets", "Customer Reportlets")
		{
			this.customers = customers;
		}

		[IntegrationMethod()]
		public AisDocument ViewCustomer(Identity customerId)
		{
			int id = (int) customerId.Value;
			AisDocument document = GetReportletTemplate("ViewCustomer");
			document.SelectSingleNode("/Customer/Id").InnerText = id.ToString(CultureInfo.InvariantCulture);
			document.SelectSingleNode("/Customer/Name").InnerText = customers.Records[id];
			return document;
		}

		public override AisDocument GetReportletTemplate(string name)
		{
			if ("ViewCustomer" != name)
			{
				throw new ArgumentException("Unknown reportlet '" + name + "'.", "name");
			}
			AisDocument template = new AisDocument();
			template.LoadXml("<Customer><Id /><Name /></Customer>");
			return template;
		}
	}
}
