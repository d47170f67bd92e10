/*
 * Describes the database schema of the "partners" data set: one table whose columns each record
 * the data version that introduced them. The constructor names the data set, and GetDbModel builds
 * a fresh model on every call. The base DataManager receives the provider. Two columns are
 * computed from other columns rather than stored.
 */
using System.Xml.Serialization;

namespace TORRITIX.Partners
{
    public class PartnersDataManager : DataManager
    {



        public PartnersDataManager(DatabaseProvider provider) : base(provider)
        {
            DataSetName = "partners";
        }

        public override DbModel GetDbModel()
        {
            // The model's currentVersion of 2 matches the highest column dataVersion
            // (partner_feature), while the table itself keeps dataVersion 1.
            DbModel model = new DbModel {name = "partners", 
                                          description = "Kontrahenci",
                                          currentVersion = 2 };
            TableModel table = new TableModel
            {
                name = "partners",
                description = "Kontrahenci",
                dataVersion = 1
            };

            ColumnModel c = new ColumnModel {name = "controlsmask", dataVersion = 1, caption = "Status", type = "int" };
            table.columns.Add(c);

            c = new ColumnModel { name = "partner_shortname", dataVersion = 1, caption = "Skrót", type = "varchar(255)" };
            table.columns.Add(c);

            c = new ColumnModel { name = "partner_name", dataVersion = 1, caption = "Nazwa", type = "varchar(255)" };
            table.columns.Add(c); c = new ColumnModel
            {
                name = "partner_description", dataVersion = 1, caption = "Opis",
                type = "text"
            };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_nip", dataVersion = 1, caption = "NIP", type = "varchar(50)" };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_nipprefix", dataVersion = 1, caption = "NIP-Prefix", type = "varchar(2)" };
            table.columns.Add(c);
            // A virtual column computed from prefix and number: prefix "PL" with nip "123" gives
            // "PL 123". A null prefix becomes '', giving " 123". A null nip makes the standard SQL
            // concatenation null.
            c = new ColumnModel { name = "partner_countrynip", dataVersion = 1, caption = "NIP", type = "varchar(50)",
                constraint = "as (coalesce(partner_nipprefix,'') || ' ' || partner_nip) VIRTUAL"
            };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_country", dataVersion = 1, caption = "Kraj", type = "varchar(2)" };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_city", dataVersion = 1, caption = "Miejscowość", type = "varchar(255)" };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_codezip", dataVersion = 1, caption = "Kod pocztowy", type = "varchar(30)" };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_street", dataVersion = 1, caption = "Ulica", type = "varchar(255)" };
            table.columns.Add(c);
            c = new ColumnModel { name = "partner_streetnumber", dataVersion = 1, caption = "Nr domu/lokalu", type = "varchar(50)" };
            table.columns.Add(c);
            // Mirrors partner_countrynip with the coalesce on the other operand: street "Main"
            // with no number gives "Main " (trailing space). A null street yields null.
            c = new ColumnModel
            {
                name = "partner_fullstreet",
                dataVersion = 1,
                caption = "Ulica",
                type = "varchar(255)",
                constraint = "as (partner_street || ' ' || coalesce(partner_streetnumber,'')) VIRTUAL"
            };
            table.columns.Add(c);
            // Introduced at data version 2; every other column is version 1.
            c = new ColumnModel { name = "partner_feature", dataVersion = 2, caption = "Cecha", type = "varchar(255)" };
            table.columns.Add(c);

            // The table is added only after all its columns, so callers receive it complete.
            model.tables.Add(table);

            return model;
        }
    }
}
