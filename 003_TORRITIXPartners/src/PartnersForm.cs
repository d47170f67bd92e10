/*
 * Shows a grid of partner records, using the connection string and query text from the "partners"
 * data manager, and lets the user add, edit or delete a partner from toolbar buttons. Add and edit
 * open a separate PartnerForm, passing it the feature alias and RefreshData as its OK callback, so
 * the grid reloads after a save there. Delete asks for confirmation, runs a parameterized delete
 * by rowid and then reloads. Every column is read-only except the description. The hidden rowid
 * column is what ties a grid row back to its database record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using TORRITIX.Resources;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;

namespace TORRITIX.Partners
{
	public class PartnersForm : ToolbarGridForm
	{
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Default caption for the partner_feature column. InitializeColumns reads it when it
		/// builds the columns, and AddItem and PropItem pass the current value to each PartnerForm
		/// they open.
		/// </summary>
		private string featureAlias = "Cecha";

		public PartnersForm( AppManager appMgr )
		{
			InitializeComponent();
			appManager = appMgr;
			// Both the connection string and GetCommandText use the same "partners" data manager,
			// so the query runs against the database it was written for.
			ConnectionString = appManager.DataManagers[ "partners" ].ConnectionString();
			Text = "Kontrahenci";
			ReportName = "Lista kontrahentów";
		}

		public string FeatureAlias {
			get { return featureAlias; }
			set { featureAlias = value; }
		}

		public override string GetLayoutName()
		{
			return "PartnersForm";
		}



		protected override string GetCommandText()
		{
			return appManager.DataManagers[ "partners" ].GetCommandText( "partners" );
		}


		protected override void InitializeButtons()
		{
			base.InitializeButtons();

			// buttonAdd
			BarButtonItem buttonAdd = AddButton( "button_add", "Dodaj kontrahenta", Toolbar._new );
			buttonAdd.ItemClick += new ItemClickEventHandler( buttonAdd_Click );

			// buttonProp
			BarButtonItem buttonProp = AddButton( "button_prop", "Edytuj właściwości kontrahenta", Toolbar.property );
			buttonProp.ItemClick += new ItemClickEventHandler( buttonProp_Click );

			// buttonDel
			BarButtonItem buttonDel = AddButton( "button_del", "Usuń kontrahenta", Toolbar.delete );
			buttonDel.ItemClick += new ItemClickEventHandler( buttonDel_Click );

			// install masks
			maskedInfoList = new List<MaskedControlInfo>();
			maskedInfoList.Add( new MaskedControlInfo( buttonProp, 1 ) );
			maskedInfoList.Add( new MaskedControlInfo( buttonDel, 2 ) );
			SetMask( 0 );
		}


		private void buttonAdd_Click( object sender, ItemClickEventArgs e )
		{
			AddItem();
		}


		private void buttonProp_Click( object sender, ItemClickEventArgs e )
		{
			PropItem();
		}


		private void buttonDel_Click( object sender, ItemClickEventArgs e )
		{
			DelItem();
		}







		private void AddItem()
		{
			PartnerForm form = new PartnerForm( appManager );
			form.FeatureAlias = FeatureAlias;
			// RefreshData is bound as an Action<long>, so the overload taking a long is the one
			// PartnerForm calls when the user confirms.
			form.OkAction = new Action<long>( RefreshData );
			form.InitializeNew();
			form.Show();
		}


		private void PropItem()
		{
			// Needs a focused data row whose rowid is boxed as a long. The unboxing cast throws
			// for any other stored type.
			long rowId = (long)( (GridView)MainGridView ).GetDataRow( ( (GridView)MainGridView ).FocusedRowHandle )[ "rowid" ];
			PartnerForm form = new PartnerForm( appManager );
			form.FeatureAlias = FeatureAlias;
			form.OkAction = new Action<long>( RefreshData );
			form.InitializeExist( rowId );
			form.Show();
		}


		private void DelItem()
		{
			long rowId = (long)( (GridView)MainGridView ).GetDataRow( ( (GridView)MainGridView ).FocusedRowHandle ) [ "rowid" ];
			// Button2 is No and is the default, so pressing Enter cancels the delete.
			DialogResult res = MessageBox.Show( "Czy na pewno usunąć tego kontrahenta", "Usuwanie kontrahenta",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
			if( res == DialogResult.Yes ) {
				// The rowid goes in as the @rowid parameter. RefreshData then reloads the grid so
				// the removed row disappears.
				SaveData( "delete from partners where rowid=@rowid", rowId );
				RefreshData();
			}
		}



		protected override void InitializeColumns()
		{
			GridView gridView = MainGridView;

			// Hidden, and the user cannot show it, but still bound so that PropItem and DelItem
			// can read the focused record's id.
			GridColumn colRowId = gridView.Columns.Add();
			colRowId.Caption = "Id";
			colRowId.FieldName = "rowid";
			colRowId.Name = "rowid";
			colRowId.Width = 120;
			colRowId.Visible = false;
			colRowId.OptionsColumn.AllowShowHide = false;

			GridColumn colPartnerShortname = gridView.Columns.Add();
			colPartnerShortname.Caption = "Skrót";
			colPartnerShortname.FieldName = "partner_shortname";
			colPartnerShortname.Name = "partner_shortname";
			colPartnerShortname.Width = 200;
			colPartnerShortname.OptionsColumn.AllowEdit = false;
			colPartnerShortname.Visible = true;
			// Visible columns appear in this order: short name 1, name 2, city 3, description 4.
			// All other columns start hidden.
			colPartnerShortname.VisibleIndex = 1;

			GridColumn colPartnerName = gridView.Columns.Add();
			colPartnerName.Caption = "Nazwa";
			colPartnerName.FieldName = "partner_name";
			colPartnerName.Name = "partner_name";
			colPartnerName.Width = 300;
			colPartnerName.Visible = true;
			colPartnerName.OptionsColumn.AllowEdit = false;
			colPartnerName.VisibleIndex = 2;

			GridColumn colPartnerCountryNip = gridView.Columns.Add();
			colPartnerCountryNip.Caption = "NIP";
			colPartnerCountryNip.FieldName = "partner_countrynip";
			colPartnerCountryNip.Name = "partner_countrynip";
			colPartnerCountryNip.Width = 300;
			colPartnerCountryNip.OptionsColumn.AllowEdit = false;
			colPartnerCountryNip.Visible = false;

			GridColumn colPartnerCountry = gridView.Columns.Add();
			colPartnerCountry.Caption = "Kraj pochodzenia";
			colPartnerCountry.FieldName = "partner_country";
			colPartnerCountry.Name = "partner_country";
			colPartnerCountry.Width = 100;
			colPartnerCountry.OptionsColumn.AllowEdit = false;
			colPartnerCountry.Visible = false;

			GridColumn colPartnerCity = gridView.Columns.Add();
			colPartnerCity.Caption = "Miasto";
			colPartnerCity.FieldName = "partner_city";
			colPartnerCity.Name = "partner_city";
			colPartnerCity.Width = 200;
			colPartnerCity.Visible = true;
			colPartnerCity.OptionsColumn.AllowEdit = false;
			colPartnerCity.VisibleIndex = 3;

			GridColumn colPartnerStreet = gridView.Columns.Add();
			colPartnerStreet.Caption = "Ulica";
			// FieldName binds the data field partner_fullstreet, while Name (partner_street) is
			// the column's own identifier within the grid.
			colPartnerStreet.FieldName = "partner_fullstreet";
			colPartnerStreet.Name = "partner_street";
			colPartnerStreet.Width = 200;
			colPartnerStreet.Visible = false;
			colPartnerStreet.OptionsColumn.AllowEdit = false;

			GridColumn colPartnerCodeZip = gridView.Columns.Add();
			colPartnerCodeZip.Caption = "Kod pocztowy";
			colPartnerCodeZip.FieldName = "partner_codezip";
			colPartnerCodeZip.Name = "partner_codezip";
			colPartnerCodeZip.Width = 100;
			colPartnerCodeZip.Visible = false;
			colPartnerCodeZip.OptionsColumn.AllowEdit = false;

			gridView.Columns.Add();

			GridColumn colPartnerDescription = gridView.Columns.Add();
			colPartnerDescription.Caption = "Opis";
			colPartnerDescription.FieldName = "partner_description";
			colPartnerDescription.Name = "partner_description";
			colPartnerDescription.Width = 300;
			colPartnerDescription.Visible = true;
			colPartnerDescription.OptionsColumn.AllowEdit = true;
			// The only editable column. It uses the repository item named "MemoEditor", which must
			// already be registered on gridControl when the columns are built.
			colPartnerDescription.ColumnEdit = gridControl.RepositoryItems[ "MemoEditor" ];
			colPartnerDescription.VisibleIndex = 4;

			GridColumn colPartnerFeature = gridView.Columns.Add();
			// The caption is copied once here, so changing FeatureAlias afterwards does not rename
			// this column.
			colPartnerFeature.Caption = FeatureAlias;
			colPartnerFeature.FieldName = "partner_feature";
			colPartnerFeature.Name = "partner_feature";
			colPartnerFeature.Width = 100;
			colPartnerFeature.Visible = false;
			colPartnerFeature.OptionsColumn.AllowEdit = false;

			gridView.Columns.Add();
		}




		#region Component Designer generated code



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container only when called from Dispose(), not from a
			// finalizer. It then lets the base form release its own resources.
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Creates the container that Dispose releases. The constructor calls this before it reads
		/// any data manager.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

	}                                                                                                                                            
}
