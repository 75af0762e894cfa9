/*
 * Holds the five names that one composite reportlet configuration stores: the front office
 * application, plus the back office application, entity, reportlet group and reportlet. The
 * property page in this document writes all five during validation and reads them back to
 * preselect its combo boxes, matching on Name rather than DisplayName.
 */
using System;
using System.Windows.Forms;

using AIS2.Adapter.Integration;
using AIS2.Adapter.Integration.UI;
using AIS2.Adapter.Integration.Runtime.Context;
using FrontOffice.Adapter;

namespace BackOfficeFrontOfficeCompositeReportlets
{
	/// <summary>
	/// A plain data holder whose setters store any string, including null, without checks.
	/// </summary>
	[Serializable]
	public class AccountAssociationCompositeReportletConfig
	{
		private string	frontOfficeApplicationName;
		private string	backOfficeApplicationName;
		private string	backOfficeEntityName;
		private string	backOfficeReportletGroupName;
		private string	backOfficeReportletName;

		/// <summary>
		/// Starts every name as an empty string rather than null, so getters return a non-null
		/// value until a page assigns one.
		/// </summary>
		public AccountAssociationCompositeReportletConfig()
		{
			frontOfficeApplicationName		= "";
			backOfficeApplicationName		= "";
			backOfficeEntityName			= "";
			backOfficeReportletGroupName	= "";
			backOfficeReportletName			= "";
		}

		public string FrontOfficeApplicationName
		{
			get
			{
				return frontOfficeApplicationName;
			}
			set
			{
				frontOfficeApplicationName	= value;
			}
		}

		public string BackOfficeApplicationName
		{
			get
			{
				return backOfficeApplicationName;
			}
			set
			{
				backOfficeApplicationName	= value;
			}
		}

		public string BackOfficeEntityName
		{
			get
			{
				return backOfficeEntityName;
			}
			set
			{
				backOfficeEntityName	= value;
			}
		}

		public string BackOfficeReportletGroupName
		{
			get
			{
				return backOfficeReportletGroupName;
			}
			set
			{
				backOfficeReportletGroupName	= value;
			}
		}

		public string BackOfficeReportletName
		{
			get
			{
				return backOfficeReportletName;
			}
			set
			{
				backOfficeReportletName	= value;
			}
		}
	}
}
