/*
 * Lets a user view and edit the access-allowed entries of a security descriptor's DACL in a grid.
 * The descriptor and its DACL are kept in session state so later requests can read them back. A
 * page assigns SecurityDescriptor and then calls DataBind, and ItemDataBound ticks each row's
 * checkboxes from that entry's access bits. The row checkboxes and the delete command map a grid
 * row to the DACL entry at the same index, and the add button resolves a name to a SID and appends
 * an entry granting ADS_READ.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Win32.Security;
using Microsoft.Ads;

namespace Microsoft.AdsWeb.Controls
{
	public class ACLControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.Button btnAddVariable;
		protected System.Web.UI.WebControls.Panel editControls;
		protected System.Web.UI.WebControls.DataGrid SecurityGrid;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected Dacl _dacl;
		protected bool _readOnly=false;

		protected SecurityDescriptor _securityDescriptor;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public SecurityDescriptor SecurityDescriptor
		{
			get
			{
				if(_securityDescriptor != null)
					return _securityDescriptor;
				
				// When the field is still unset on this request, it falls back to the descriptor
				// stored in session, and returns null if none was stored.
				_securityDescriptor = (SecurityDescriptor)Session["SecurityDescriptor"] ;

				return _securityDescriptor;
			}

			set
			{
				_securityDescriptor = value;

				if(_securityDescriptor != null)
					_dacl = _securityDescriptor.Dacl; 
				else
					_dacl = null;

				// Both keys are written together so the Dacl getter, which reads only "DACL",
				// matches the descriptor; assigning null clears both.
				Session["SecurityDescriptor"] = value ;
				Session["DACL"] = _dacl;
			}
		}

		public Dacl Dacl
		{
			get
			{
				if(_dacl != null)
					return _dacl;

				_dacl = (Dacl)Session["DACL"];

				return _dacl;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}

			set
			{
				_readOnly = value;
			}
		}
		public override void DataBind()
		{
			// Binding the Dacl directly makes each row's ItemIndex equal to its entry's index in
			// the DACL, which the delete command and the checkbox handlers rely on.
			SecurityGrid.DataSource = Dacl;
			SecurityGrid.DataBind();
		}

		private void SecurityGrid_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			int i = e.Item.ItemIndex;

			if(e.CommandName == "delete")
			{
				// Rebinding after removal moves the later rows up, so their indexes match the DACL
				// again.
				Dacl.RemoveAt(i);
				DataBind();
			}
		}


		void SecurityGrid_ItemDataBound(System.Object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			ListItemType itemType = e.Item.ItemType;

			if(itemType == ListItemType.Separator || itemType == ListItemType.Header || itemType == ListItemType.Footer)
				return;

			Ace ace = (Ace)e.Item.DataItem;
			AdsAccessType accessType = (AdsAccessType)ace.AccessType;

			// Each box is judged on its own: read-execute tests only the bit with value 4, and
			// full control is ticked only when the access type equals ADS_ALL_ACCESS exactly.
			if(((int)accessType & 1) != 0)
			{
				CheckBox chkRead = (CheckBox)e.Item.FindControl("chkRead");
				chkRead.Checked = true;
			}

			if(((int)accessType & 4) != 0)
			{
				CheckBox chkReadExecute = (CheckBox)e.Item.FindControl("chkReadExecute");
				chkReadExecute.Checked = true;
			}

			if(accessType == AdsAccessType.ADS_ALL_ACCESS)
			{
				CheckBox chkFullControl = (CheckBox)e.Item.FindControl("chkFullControl");
				chkFullControl.Checked = true;
			}
		}

		protected void onchkReadChanged(object sender, System.EventArgs e)
		{
			int index = 0;
			CheckBox box1 = (CheckBox)sender;
			// The checkbox sits in a TableCell whose parent is the grid row, so the row's
			// ItemIndex is the DACL entry index.
			DataGridItem item1 = (DataGridItem)(((TableCell)box1.Parent).Parent);
			index = item1.ItemIndex;
			SetAce(index, AdsAccessType.ADS_READ , box1.Checked);
		}


		protected void onchkReadExecuteChanged(object sender, System.EventArgs e)
		{
			int index = 0;
			CheckBox box1 = (CheckBox)sender;
			DataGridItem item1 = (DataGridItem)(((TableCell)box1.Parent).Parent);
			index = item1.ItemIndex;
			// Both bits are set or cleared together, so unticking this box also clears ADS_READ,
			// and the read box shows unticked after the next bind.
			SetAce(index, AdsAccessType.ADS_READ | AdsAccessType.ADS_EXECUTE, box1.Checked);
		}


		protected void onchkFullControlChanged(object sender, System.EventArgs e)
		{
			int index = 0;
			CheckBox box1 = (CheckBox)sender;
			DataGridItem item1 = (DataGridItem)(((TableCell)box1.Parent).Parent);
			index = item1.ItemIndex;
			SetAce(index, AdsAccessType.ADS_ALL_ACCESS, box1.Checked);

		}

		private void btnAddVariable_Click(object sender, System.EventArgs e)
		{
			string username =txtName.Text;
			if(username == "")
			{
				CustomValidator1.Text = "Please enter a valid user name";
				CustomValidator1.IsValid = false;
				return;
			}

			try
			{
				// An unresolvable name throws here, and the catch below shows the exception
				// message in the validator.
				Sid pSid = new Sid(username);

				//now check if sid already exist
				foreach(Ace ace in Dacl)
				{
					if(pSid == ace.Sid)
					{
						CustomValidator1.Text = "This user/group already exists. Please edit the existing entry.";
						CustomValidator1.IsValid = false;
						return;
					}
				}

				// New entries start with ADS_READ only; further rights are added through the row
				// checkboxes.
				AceAccessAllowed ace1 = new AceAccessAllowed(pSid, (AccessType)AdsAccessType.ADS_READ);
				Dacl.AddAce(ace1);
				DataBind();
			}
			catch(Exception ex)
			{
				CustomValidator1.Text = "Invalid Name: " + ex.Message;
				CustomValidator1.IsValid = false;
				return;
			}
		}

		private void SetAce(int index, AdsAccessType right, bool bSet)
		{
			
			Ace ace = Dacl.GetAce(index);

			// Setting ORs the right's bits in and clearing ANDs with their complement, so
			// unrelated bits are kept.
			if(bSet)
				ace.AccessType |= (AccessType)right;
			else
				ace.AccessType &= ~(AccessType)right;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
			this.btnAddVariable.Click += new System.EventHandler(this.btnAddVariable_Click);
			this.SecurityGrid.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.SecurityGrid_ItemCommand);
			this.SecurityGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.SecurityGrid_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	}
}
