/*
 * Shows a grid of named variables and, unless ReadOnly is set, lets the user add, update and
 * delete them. The page supplies a VariableCollection through Variables, which is the grid's data
 * source, and then calls DataBind. Row binding HTML-encodes each value and wires client-side
 * selection and hover scripts. Add and delete act on the stored variables through the Variable
 * objects and then rebind, so the grid shows the change.
 */
namespace Microsoft.AdsWeb.Controls
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Microsoft.Ads;

	/// <summary>
	///	Summary description for VariablesControl.
	/// </summary>
	public class VariablesControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.TextBox txtValue;
		protected System.Web.UI.WebControls.CheckBox chkEncrypted;
		protected System.Web.UI.WebControls.ImageButton btnAddVariable;
		protected System.Web.UI.WebControls.DataGrid VariableGrid;
		protected System.Web.UI.WebControls.Panel editControls;

		/// <summary>
		/// Must be set before Load to hide the edit panel. It is also checked for each row during
		/// binding.
		/// </summary>
		protected bool _readOnly = false;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (_readOnly)
			{
				this.editControls.Visible = false;
		        return;
			}

			// The name box reports each keystroke to the client script, and the startup call runs
			// it once so the client state matches the initial name.
			txtName.Attributes["onkeyup"] = "OnVariableNameChange('" + this.ClientID + "');";
			this.Page.RegisterStartupScript("VariableControl", "<script>OnVariableNameChange('" + this.ClientID + "');</script>");
		}

		public bool ReadOnly
		{
		    get { return _readOnly; }
		    set { _readOnly = value; }
		}

		/// <summary>
		/// This is only the grid's DataSource, which ASP.NET does not keep across postbacks. It
		/// must be assigned on every request before the add and delete handlers read it.
		/// </summary>
		public VariableCollection Variables
		{
			get { return (VariableCollection)VariableGrid.DataSource; }
			set { VariableGrid.DataSource = value; }
		}

		public override void DataBind()
		{
			// Keys the grid by Name so ItemCommand can map a clicked row back to its variable.
			VariableGrid.DataKeyField = "Name";
			VariableGrid.DataBind();
		}

		private void VariableGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			string VariableName = (string)VariableGrid.DataKeys[e.Item.ItemIndex];

			switch (e.CommandName)
			{
				case "delete":
					// A name no longer in the collection is ignored. Otherwise the variable is
					// deleted, dropped from the collection, and the grid is rebound without it.
					Variable c = Variables[VariableName];
					if ( c != null)
					{
						c.Delete();
						Variables.Remove(c);
						DataBind();
					}
					break;
			}
		}

		private void VariableGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			switch(e.Item.ItemType)
			{
				case ListItemType.EditItem:
				case ListItemType.Header:
				case ListItemType.Footer:
					break;

				default:
					Label valueControl = (Label)e.Item.FindControl("lblValue");
					Variable Variable = (Variable)e.Item.DataItem;

					// Avoid rendering <script> as part of the value.
			        valueControl.Text = HttpUtility.HtmlEncode(Variable.Value);

			        if (_readOnly)
			        {
			            // In read-only mode, hides the second control in the row's first cell and
			            // skips the selection and hover handlers.
			            e.Item.Cells[0].Controls[1].Visible = false;
			            break;
			        }

					e.Item.Attributes["onclick"] = "OnVariableSelect('" + this.ClientID + "','" + e.Item.ClientID + "');";
					e.Item.Attributes.Add("onmouseover", "this.style.backgroundColor='#9e9eb9'");
					e.Item.Attributes.Add("onmouseout", "this.style.backgroundColor='#e5e5ec'");
					break;
			}
		}

		private void btnAddVariable_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		    // Adds or updates by name. A new name creates a variable with the encrypted flag. An
		    // existing one only has its value changed and saved, and the checkbox is ignored.
		    Variable v = Variables[txtName.Text];

		    if (v == null)
		    {
		        v = Variables.Create(txtName.Text, txtValue.Text, chkEncrypted.Checked);
		    }
		    else
		    {
		        v.Value = txtValue.Text;
		        v.SetInfo();
		    }

			DataBind();
		}

		#region Web Form Designer generated code
		
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnAddVariable.Click += new System.Web.UI.ImageClickEventHandler(this.btnAddVariable_Click);
			this.VariableGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.VariableGrid_ItemCommand);
			this.VariableGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.VariableGrid_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
