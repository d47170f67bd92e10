
/*
 * Describes the schema of the "mainitems" data set as a model object, which the base DataManager
 * receives through GetDbModel. The model holds four tables (items, prices, price definitions and
 * groups) and one select view that joins items to their base price. Each table and column carries
 * a dataVersion, and the model's currentVersion of 8 matches the highest column version used
 * below.
 */
namespace TORRITIX.Partners
{
    public class MainitemsDataManager : DataManager
    {
        /// <summary>
        /// Passes the provider to the base class and names the data set "mainitems", the same name
        /// used for the model and its main table.
        /// </summary>
        public MainitemsDataManager(DatabaseProvider provider)
            : base(provider)
        {
            DataSetName = "mainitems";

        }
        public override DbModel GetDbModel()
        {

            // currentVersion is 8, equal to the dataVersion of the newest column below
            // (item_feature), so this value and the column versions move together.
            DbModel dbmodel = new DbModel() { name = "mainitems", description = "Kartoteka główna", currentVersion = 8 };

            TableModel table = new TableModel();



            table.name = "mainitems";
            table.description = "Kartoteka główna";
            // The table is marked as version 1, while its columns range from version 1 up to 8,
            // each recording its own dataVersion.
            table.dataVersion = 1;

            table.columns.Add(new ColumnModel() { name = "controlsmask", dataVersion = 1, caption = "Status", type = "int" });
            // item_code is the primary key, and prices.item_code is matched against it in the view
            // join.
            table.columns.Add(new ColumnModel() { name = "item_code", dataVersion = 1, caption = "Kod", type = "varchar(50)", constraint = "PRIMARY KEY" });
            table.columns.Add(new ColumnModel() { name = "item_name", dataVersion = 1, caption = "Nazwa", type = "varchar(255)" });
            table.columns.Add(new ColumnModel() { name = "item_description", dataVersion = 1, caption = "Opis", type = "text" });
            table.columns.Add(new ColumnModel() { name = "item_department", dataVersion = 1, caption = "Dział", type = "varchar(50)" });
            table.columns.Add(new ColumnModel() { name = "item_uom", dataVersion = 1, caption = "J.m.", type = "varchar(30)" });
            table.columns.Add(new ColumnModel() { name = "item_weight", dataVersion = 1, caption = "Waga", type = "decimal(15,4)" });
            table.columns.Add(new ColumnModel() { name = "item_ordinal", dataVersion = 1, caption = "Kolejność", type = "bigint" });
            table.columns.Add(new ColumnModel() { name = "item_attrib", dataVersion = 2, caption = "Atrybut", type = "int" });
            table.columns.Add(new ColumnModel() { name = "item_class", dataVersion = 2, caption = "Klasyfikacja", type = "int" });
            // Image data is held as text and flagged excludeFromView; the groups table uses the
            // same flag on group_image.
            table.columns.Add(new ColumnModel() { name = "item_image", dataVersion = 3, caption = "Obraz", type = "text", excludeFromView = true });
            table.columns.Add(new ColumnModel() { name = "item_group", dataVersion = 5, caption = "Grupa", type = "bigint" });
            table.columns.Add(new ColumnModel() { name = "item_feature", dataVersion = 8, caption = "Cecha", type = "varchar(50)" });
            dbmodel.tables.Add(table);

            // One variable is reused for every table, so each TableModel is added to
            // dbmodel.tables before the variable is given a new instance.
            table = new TableModel();
            table.name = "prices";
            table.description = "Ceny";
            table.dataVersion = 1;

            table.columns.Add(new ColumnModel() { name = "price_id", dataVersion = 1, caption = "Identyfikator rodzaju ceny", type = "bigint" });
            table.columns.Add(new ColumnModel() { name = "item_code", dataVersion = 1, caption = "Kod", type = "varchar(50)" });
            table.columns.Add(new ColumnModel() { name = "price_value", dataVersion = 1, caption = "Wartość ceny", type = "money" });
            // The composite key allows at most one price per price_id for each item_code.
            table.constraints.Add("PRIMARY KEY (price_id, item_code)");
            dbmodel.tables.Add(table);


            table = new TableModel();
            table.name = "pricedefs";
            table.description = "Definicje cen";
            table.dataVersion = 1;

            table.columns.Add(new ColumnModel() { name = "price_name", dataVersion = 1, caption = "Nazwa ceny", type = "varchar(255)" });
            dbmodel.tables.Add(table);

            table = new TableModel();
            table.name = "groups";
            table.description = "Grupy";
            // The groups table starts at version 4, so its controlsmask (6) and group_ordinal (7)
            // columns are later than the table itself.
            table.dataVersion = 4;

            table.columns.Add(new ColumnModel() { name = "parent_id", dataVersion = 4, caption = "Nadrzędny", type = "bigint" });
            table.columns.Add(new ColumnModel() { name = "controlsmask", dataVersion = 6, caption = "Status", type = "int" });
            table.columns.Add(new ColumnModel() { name = "group_name", dataVersion = 4, caption = "Nazwa grupy", type = "varchar(255)" });
            table.columns.Add(new ColumnModel() { name = "group_image", dataVersion = 4, caption = "Obraz", type = "text", excludeFromView = true });
            table.columns.Add(new ColumnModel() { name = "group_ordinal", dataVersion = 7, caption = "Kolejność", type = "bigint" });

            dbmodel.tables.Add(table);




            ViewModel view = new ViewModel();
            view.name = "mainitems_select_view";
            // The left join keeps items that have no price, and price_id=0 together with the
            // prices key gives at most one row per item; coalesce replaces nulls, so an item "A1"
            // with a null name shows item_view "A1 " and item_price 0.0.
            view.text = "SELECT coalesce(m.item_code,'') || ' ' || coalesce(m.item_name,'') as item_view,m.rowid,coalesce(m.item_code,'') as item_code,coalesce(m.item_name,'') as item_name,coalesce(m.item_department,'') as item_department,coalesce(m.item_uom,'') as item_uom,coalesce(p.price_value,0.0) as item_price,coalesce(m.item_weight,0.0) as item_weight, coalesce(item_class,0) as item_class FROM mainitems m left outer join prices p on m.item_code=p.item_code and p.price_id=0 order by item_ordinal";
            dbmodel.views.Add(view);






            return dbmodel;
        }
    }
}
