/*
 * Provides the property page that lets a user pair a front office application with a back office
 * reportlet for the composite reportlet. The host assigns PropertyPage, which pulls in the config,
 * the reportlet and its parent collaboration and subscribes the page events. Form initialisation
 * fills only the two application lists. Picking a back office application fills entities, an
 * entity fills reportlet groups, and a group fills reportlets, each level reselecting the saved
 * config name if present. Validation copies the selected names into the config and asks the
 * reportlet to check them, while apply does nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AIS2.Adapter.Integration;
using AIS2.Adapter.Integration.UI;
using AIS2.Adapter.Integration.Runtime.Context;
using FrontOffice.Adapter;

namespace BackOfficeFrontOfficeCompositeReportlets
{
	public class AccountAssociationCompositeReportletPropertyPage1 : System.Windows.Forms.UserControl, IPropertyPageContext, IHelpProvider
	{
		private PropertyPage			page;
		private AccountAssociationCompositeReportletConfig	config;
		private AccountAssociationCompositeReportlet			reportlet;
		private CollaborationBase		collaboration;

		/// <summary>
		/// Each list holds the objects behind the combo box items at the same index, so
		/// SelectedIndex can be used directly as an index into it; the fill methods add to the list
		/// and the combo in step to keep this true.
		/// </summary>
		private ArrayList				boApplications;
		private ArrayList				foApplications;
		private ArrayList				boEntities;
		private ArrayList				boReportletGroups;
		/// <summary>
		/// Holds method context Name strings rather than objects, because the config stores only
		/// the reportlet name.
		/// </summary>
		private ArrayList				boReportletNames;

		private System.Windows.Forms.ComboBox cbxFrontOfficeApplicationName;
		private System.Windows.Forms.ComboBox cbxBackOfficeApplicationName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox grpBackOffice;
		private System.Windows.Forms.GroupBox grpFrontOffice;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.ComboBox cbxBackOfficeEntity;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbxBackOfficeReportletGroup;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbxBackOfficeReportlet;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AccountAssociationCompositeReportletPropertyPage1()
		{
			InitializeComponent();
		}
        
		#region IPropertyPageContext
		public PropertyPage PropertyPage
		{
			get
			{
				return page;
			}

			// Must be set before any handler runs, since every handler uses page, config or
			// collaboration. The casts throw if Configuration or Component is of another type.
			// Each assignment adds the three handlers again.
			set
			{
				page			= value;

				config			= (AccountAssociationCompositeReportletConfig)	page.Configuration;
				reportlet		= (AccountAssociationCompositeReportlet)		page.Component;
				collaboration	= reportlet.Parent;

				page.OnApplyEvent		+= new EventHandler(OnApply);
				page.OnValidateEvent	+= new EventHandler(OnValidate);
				page.OnInitializeFormEvent	+= new EventHandler(OnInitForm);
			}
		}
		#endregion
		
		#region IHelpProvider Members

		string IHelpProvider.GetHelpFile
		{
			get
			{
				return "fobo.chm";
			}
		}

		public string GetHelpLink
		{
			get
			{
				return "Default.htm";
			}
		}

		#endregion

		#region private methods
		/// <summary>
		/// Only the application combos are filled here; the lower levels fill as the preselection
		/// in FillApplicationNames raises SelectedIndexChanged down the chain.
		/// </summary>
		private void OnInitForm(object sender, EventArgs e)
		{	
			FillApplicationNames();
		}

		/// <summary>
		/// Left empty because OnValidate already writes the chosen names into config.
		/// </summary>
		private void OnApply(object sender, EventArgs e)
		{
		}

		private void OnValidate(object sender, EventArgs e)
		{
			ValidateEventArgs args	= (ValidateEventArgs)e;
			string message;
			bool isValid;

			// A SelectedIndex of -1 means nothing is chosen, so all five combos need a selection.
			bool	isComplete		=	cbxBackOfficeApplicationName.SelectedIndex		!= -1
									&&	cbxFrontOfficeApplicationName.SelectedIndex		!= -1
									&&	cbxBackOfficeEntity.SelectedIndex				!= -1
									&&	cbxBackOfficeReportletGroup.SelectedIndex		!= -1
									&&	cbxBackOfficeReportlet.SelectedIndex			!= -1;

			if (!isComplete)
			{
				args.Valid = false;
				MessageBox.Show(this, "Please check configuration settings.", "Composite Reportlet Configuration");
			}
			else
			{
				// Stores Name, not the DisplayName shown in the combo, so FillApplicationNames and
				// the other fill methods can match it on the next load.
				config.FrontOfficeApplicationName		= ((AdapterBase)foApplications[cbxFrontOfficeApplicationName.SelectedIndex]).Name;
				config.BackOfficeApplicationName		= ((AdapterBase)boApplications[cbxBackOfficeApplicationName.SelectedIndex]).Name;
				config.BackOfficeEntityName				= ((EntityBase)boEntities[cbxBackOfficeEntity.SelectedIndex]).Name;
				config.BackOfficeReportletGroupName		= ((ReportletBase)boReportletGroups[cbxBackOfficeReportletGroup.SelectedIndex]).Name;
				config.BackOfficeReportletName			= (string)boReportletNames[cbxBackOfficeReportlet.SelectedIndex];
				
				// Config is updated before this check, so it keeps the new names even when
				// validation fails and the message is shown.
				isValid				= reportlet.ValidateContextObjects(config, out message);

				if (isValid)
				{
					args.Valid			= true;
				}
				else
				{
					args.Valid			= false;
					MessageBox.Show(this, message, "Composite Reportlet Configuration");
				}
			}			
		}
		#endregion // private methods

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is released only on an explicit dispose, not from a
			// finaliser.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbxFrontOfficeApplicationName = new System.Windows.Forms.ComboBox();
			this.cbxBackOfficeApplicationName = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cbxBackOfficeEntity = new System.Windows.Forms.ComboBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.grpBackOffice = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbxBackOfficeReportlet = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbxBackOfficeReportletGroup = new System.Windows.Forms.ComboBox();
			this.grpFrontOffice = new System.Windows.Forms.GroupBox();
			this.grpBackOffice.SuspendLayout();
			this.grpFrontOffice.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbxFrontOfficeApplicationName
			// 
			this.cbxFrontOfficeApplicationName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxFrontOfficeApplicationName.Location = new System.Drawing.Point(112, 24);
			this.cbxFrontOfficeApplicationName.Name = "cbxFrontOfficeApplicationName";
			this.cbxFrontOfficeApplicationName.Size = new System.Drawing.Size(184, 21);
			this.cbxFrontOfficeApplicationName.TabIndex = 3;
			this.cbxFrontOfficeApplicationName.SelectedIndexChanged += new System.EventHandler(this.cbxFrontOfficeApplicationName_SelectedIndexChanged);
			// 
			// cbxBackOfficeApplicationName
			// 
			this.cbxBackOfficeApplicationName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxBackOfficeApplicationName.Location = new System.Drawing.Point(112, 24);
			this.cbxBackOfficeApplicationName.Name = "cbxBackOfficeApplicationName";
			this.cbxBackOfficeApplicationName.Size = new System.Drawing.Size(184, 21);
			this.cbxBackOfficeApplicationName.TabIndex = 4;
			this.cbxBackOfficeApplicationName.SelectedIndexChanged += new System.EventHandler(this.cbxBackOfficeApplicationName_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 29);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Application:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 29);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Application:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 61);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 8;
			this.label3.Text = "Entity:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbxBackOfficeEntity
			// 
			this.cbxBackOfficeEntity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxBackOfficeEntity.Location = new System.Drawing.Point(112, 56);
			this.cbxBackOfficeEntity.Name = "cbxBackOfficeEntity";
			this.cbxBackOfficeEntity.Size = new System.Drawing.Size(184, 21);
			this.cbxBackOfficeEntity.TabIndex = 7;
			this.cbxBackOfficeEntity.SelectedIndexChanged += new System.EventHandler(this.cbxBackOfficeEntity_SelectedIndexChanged);
			// 
			// lblDescription
			// 
			this.lblDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDescription.Location = new System.Drawing.Point(8, 16);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(304, 48);
			this.lblDescription.TabIndex = 12;
			this.lblDescription.Text = "Please select the front office application and the associated back office reportl" +
				"et which  should be retrieved.";
			// 
			// grpBackOffice
			// 
			this.grpBackOffice.Controls.Add(this.label5);
			this.grpBackOffice.Controls.Add(this.cbxBackOfficeReportlet);
			this.grpBackOffice.Controls.Add(this.label4);
			this.grpBackOffice.Controls.Add(this.cbxBackOfficeReportletGroup);
			this.grpBackOffice.Controls.Add(this.cbxBackOfficeApplicationName);
			this.grpBackOffice.Controls.Add(this.label2);
			this.grpBackOffice.Controls.Add(this.label3);
			this.grpBackOffice.Controls.Add(this.cbxBackOfficeEntity);
			this.grpBackOffice.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpBackOffice.Location = new System.Drawing.Point(8, 136);
			this.grpBackOffice.Name = "grpBackOffice";
			this.grpBackOffice.Size = new System.Drawing.Size(304, 152);
			this.grpBackOffice.TabIndex = 13;
			this.grpBackOffice.TabStop = false;
			this.grpBackOffice.Text = "Back Office";
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(8, 125);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(80, 16);
			this.label5.TabIndex = 12;
			this.label5.Text = "Reportlet:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbxBackOfficeReportlet
			// 
			this.cbxBackOfficeReportlet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxBackOfficeReportlet.Location = new System.Drawing.Point(112, 120);
			this.cbxBackOfficeReportlet.Name = "cbxBackOfficeReportlet";
			this.cbxBackOfficeReportlet.Size = new System.Drawing.Size(184, 21);
			this.cbxBackOfficeReportlet.TabIndex = 11;
			this.cbxBackOfficeReportlet.SelectedIndexChanged += new System.EventHandler(this.cbxBackOfficeReportlet_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(8, 92);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 10;
			this.label4.Text = "Reportlet Package:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cbxBackOfficeReportletGroup
			// 
			this.cbxBackOfficeReportletGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxBackOfficeReportletGroup.Location = new System.Drawing.Point(112, 88);
			this.cbxBackOfficeReportletGroup.Name = "cbxBackOfficeReportletGroup";
			this.cbxBackOfficeReportletGroup.Size = new System.Drawing.Size(184, 21);
			this.cbxBackOfficeReportletGroup.TabIndex = 9;
			this.cbxBackOfficeReportletGroup.SelectedIndexChanged += new System.EventHandler(this.cbxBackOfficeReportletGroup_SelectedIndexChanged);
			// 
			// grpFrontOffice
			// 
			this.grpFrontOffice.Controls.Add(this.label1);
			this.grpFrontOffice.Controls.Add(this.cbxFrontOfficeApplicationName);
			this.grpFrontOffice.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpFrontOffice.Location = new System.Drawing.Point(8, 72);
			this.grpFrontOffice.Name = "grpFrontOffice";
			this.grpFrontOffice.Size = new System.Drawing.Size(304, 56);
			this.grpFrontOffice.TabIndex = 14;
			this.grpFrontOffice.TabStop = false;
			this.grpFrontOffice.Text = "Front Office";
			// 
			// AccountAssociationCompositeReportletPropertyPage1
			// 
			this.Controls.Add(this.grpFrontOffice);
			this.Controls.Add(this.grpBackOffice);
			this.Controls.Add(this.lblDescription);
			this.Name = "AccountAssociationCompositeReportletPropertyPage1";
			this.Size = new System.Drawing.Size(330, 353);
			this.grpBackOffice.ResumeLayout(false);
			this.grpFrontOffice.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cbxFrontOfficeApplicationName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			page.ActivateApply();
		}

		/// <summary>
		/// Rebuilds the entity list for the newly chosen application before enabling apply.
		/// </summary>
		private void cbxBackOfficeApplicationName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FillBackOfficeEntityNames();
			page.ActivateApply();
		}

		private void cbxBackOfficeEntity_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FillBackOfficeReportletGroupNames();
			page.ActivateApply();
		}

		private void cbxBackOfficeReportletGroup_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FillBackOfficeReportletNames();
			page.ActivateApply();
		}

		private void cbxBackOfficeReportlet_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			page.ActivateApply();
		}

		/// <summary>
		/// The exact type test sends only FrontOfficeAdapter itself to the front office list, and
		/// every other adapter, including subclasses, to the back office list. For applications [F,
		/// B1, B2], foApplications becomes [F] and boApplications [B1, B2] at indexes 0 and 1.
		/// </summary>
		private void FillApplicationNames()
		{
			cbxFrontOfficeApplicationName.BeginUpdate();
			cbxBackOfficeApplicationName.BeginUpdate();

			try
			{
				cbxFrontOfficeApplicationName.Items.Clear();
				cbxBackOfficeApplicationName.Items.Clear();

				boApplications	= new ArrayList();
				foApplications	= new ArrayList();

				int index;

				foreach(AdapterBase application in collaboration.Applications)
				{
					if (application.GetType() == typeof(FrontOfficeAdapter))
					{
						foApplications.Add(application);
						index		= cbxFrontOfficeApplicationName.Items.Add(application.DisplayName);
						if (config.FrontOfficeApplicationName == application.Name)
						{
							cbxFrontOfficeApplicationName.SelectedIndex	= index;
						}
					}
					else
					{
						// The object is added before the combo item, so a selection set below
						// fires a handler that can already find it in boApplications.
						boApplications.Add(application);
						index		= cbxBackOfficeApplicationName.Items.Add(application.DisplayName);
						if (config.BackOfficeApplicationName == application.Name)
						{
							cbxBackOfficeApplicationName.SelectedIndex	= index;
						}
					}		
				}
			}
			finally
			{
				cbxFrontOfficeApplicationName.EndUpdate();
				cbxBackOfficeApplicationName.EndUpdate();
			}
		}

		private void FillBackOfficeEntityNames()
		{
			cbxBackOfficeEntity.BeginUpdate();
			try
			{
				cbxBackOfficeEntity.Items.Clear();

				int index;
				// With no application selected the entity combo stays empty and boEntities is not
				// rebuilt.
				if (-1 != cbxBackOfficeApplicationName.SelectedIndex)
				{
					boEntities		= new ArrayList();

					foreach(EntityBase boEntity in ((AdapterBase)boApplications[cbxBackOfficeApplicationName.SelectedIndex]).Entities)
					{
						boEntities.Add(boEntity);
						index		= cbxBackOfficeEntity.Items.Add(boEntity.DisplayName);
						if (config.BackOfficeEntityName == boEntity.Name)
						{
							cbxBackOfficeEntity.SelectedIndex			= index;
						}
					}
				}
			}
			finally
			{
				cbxBackOfficeEntity.EndUpdate();
			}
		}

		private void FillBackOfficeReportletGroupNames()
		{
			cbxBackOfficeReportletGroup.BeginUpdate();
			try
			{
				cbxBackOfficeReportletGroup.Items.Clear();

				int		index;
				if (-1 != cbxBackOfficeEntity.SelectedIndex)
				{
					boReportletGroups	= new ArrayList();
					// Each ReportletBase from the entity's Reportlets is offered as a reportlet
					// group (the label reads Reportlet Package).
					foreach(ReportletBase reportletGroup in ((EntityBase)boEntities[cbxBackOfficeEntity.SelectedIndex]).Reportlets)
					{
						boReportletGroups.Add(reportletGroup);
						index		= cbxBackOfficeReportletGroup.Items.Add(reportletGroup.DisplayName);
						if (config.BackOfficeReportletGroupName == reportletGroup.Name)
						{
							cbxBackOfficeReportletGroup.SelectedIndex			= index;
						}
					}
				}
			}
			finally
			{
				cbxBackOfficeReportletGroup.EndUpdate();
			}
		}

		private void FillBackOfficeReportletNames()
		{
			cbxBackOfficeReportlet.BeginUpdate();
			try
			{
				cbxBackOfficeReportlet.Items.Clear();

				int		index;

				if (-1 != cbxBackOfficeReportletGroup.SelectedIndex)
				{
					boReportletNames	= new ArrayList();
					foreach(IIntegrationMethodContext context in ((ReportletBase)boReportletGroups[cbxBackOfficeReportletGroup.SelectedIndex]).Context.IntegrationMethodContexts)
					{
						// Only method contexts with exactly two parameters whose second is of type
						// Identity are offered. A method taking (x, Identity) is listed, while one
						// taking (Identity) or (x, y, Identity) is not.
						if (	context.IntegrationParameterContexts.Count		== 2
							&&	typeof(Identity).Equals(context.IntegrationParameterContexts[1].Type))
						{
							boReportletNames.Add(context.Name);
							index		= cbxBackOfficeReportlet.Items.Add(context.DisplayName);
							if (config.BackOfficeReportletName == context.Name)
							{
								cbxBackOfficeReportlet.SelectedIndex			= index;
							}
						}
					}
				}
			}
			finally
			{
				cbxBackOfficeReportlet.EndUpdate();
			}
		}		
	}
}
