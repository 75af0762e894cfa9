// Stand-in for the integration host's configuration dialog and its property page contracts
// (AIS2.Adapter.Integration.UI), which are not to be had here.
using System;
using System.Windows.Forms;

namespace AIS2.Adapter.Integration.UI
{
	public class PropertyPageDescription
	{
		public PropertyPageDescription(string title, Type pageType)
		{
			Title		= title;
			PageType	= pageType;
		}

		public string Title { get; private set; }
		public Type PageType { get; private set; }
	}

	/// <summary>
	/// A page control is handed the dialog that holds it through this.
	/// </summary>
	public interface IPropertyPageContext
	{
		PropertyPage PropertyPage { get; set; }
	}

	public interface IHelpProvider
	{
		string GetHelpFile { get; }
		string GetHelpLink { get; }
	}

	public class ValidateEventArgs : EventArgs
	{
		public ValidateEventArgs()
		{
			Valid = true;
		}

		public bool Valid { get; set; }
	}

	/// <summary>
	/// The host's configuration dialog for one component: it shows one page control, and Apply or
	/// OK apply the configuration to the component once the page has found it valid.
	/// </summary>
	public class PropertyPage : Form
	{
		private Button btnOK;
		private Button btnCancel;
		private Button btnApply;

		public event EventHandler OnApplyEvent;
		public event EventHandler OnValidateEvent;
		public event EventHandler OnInitializeFormEvent;

		public PropertyPage(object component, object configuration, PropertyPageDescription description)
		{
			Component		= component;
			Configuration	= configuration;
			Text			= description.Title;

			Control page	= (Control) Activator.CreateInstance(description.PageType);
			((IPropertyPageContext) page).PropertyPage = this;

			btnOK			= NewButton("btnOK", "OK", page.Width - 240, page.Height);
			btnCancel		= NewButton("btnCancel", "Cancel", page.Width - 160, page.Height);
			btnApply		= NewButton("btnApply", "Apply", page.Width - 80, page.Height);
			btnApply.Enabled	= false;
			btnOK.Click		+= delegate { if (Apply()) { DialogResult = DialogResult.OK; Close(); } };
			btnCancel.Click	+= delegate { DialogResult = DialogResult.Cancel; Close(); };
			btnApply.Click	+= delegate { Apply(); };

			Controls.Add(page);
			ClientSize		= new System.Drawing.Size(page.Width, page.Height + 32);
		}

		public object Component { get; private set; }
		public object Configuration { get; private set; }

		public void ActivateApply()
		{
			btnApply.Enabled = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (null != OnInitializeFormEvent)
			{
				OnInitializeFormEvent(this, EventArgs.Empty);
			}
		}

		private Button NewButton(string name, string text, int left, int top)
		{
			Button button	= new Button();
			button.Name		= name;
			button.Text		= text;
			button.SetBounds(left, top + 4, 72, 24);
			Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Returns false, leaving the component as it was, when the page or the component turns the
		/// configuration down.
		/// </summary>
		private bool Apply()
		{
			ValidateEventArgs args = new ValidateEventArgs();
			if (null != OnValidateEvent)
			{
				OnValidateEvent(this, args);
			}
			if (!args.Valid)
			{
				return false;
			}
			if (null != OnApplyEvent)
			{
				OnApplyEvent(this, EventArgs.Empty);
			}

			IConfiguration target = (IConfiguration) Component;
			if (!target.ValidateConfiguration(Configuration))
			{
				return false;
			}
			target.ApplyConfiguration(Configuration);
			btnApply.Enabled = false;
			return true;
		}
	}
}
