/*
 * Describes the database for the "program" data set by building a model with two version-1 tables:
 * "settings", a store of text values keyed by a name of up to 50 characters, and "layouts",
 * holding layout data per namespace and layout name.
 */
namespace TORRITIX
{
	/// <summary>
	/// Menedżer danych programu
	/// </summary>
	public class ProgramDataManager : DataManager
	{
		/// <summary>
		/// Tworzy nowy obiekt <see cref="ProgramDataManager"/>.
		/// </summary>
		/// <param name="provider">dostawca danych</param>
		public ProgramDataManager(DatabaseProvider provider) : base(provider)
		{
			// Same name as the model returned by GetDbModel.
			DataSetName = "program";
		}
		/// <summary>
		/// Zwraca model bazy danych.
		/// </summary>
		public override DbModel GetDbModel()
		{
			// The model, both tables and every column are all at version 1.
			DbModel model = new DbModel() { name = "program", description = "Dane programu", currentVersion = 1 };
			TableModel t;

			t = new TableModel();
			t.name = "settings";
			t.description = "Ustawienia";
			t.dataVersion = 1;
			// The primary key on "key" allows each setting name at most once.
			t.columns.Add(new ColumnModel() { name = "key", dataVersion = 1, caption = "Klucz", type = "varchar(50)", constraint = "PRIMARY KEY" });
			t.columns.Add(new ColumnModel() { name = "value", dataVersion = 1, caption = "Wartość", type = "text" });
			model.tables.Add(t);

			t = new TableModel();
			t.name = "layouts";
			t.description = "Układ";
			t.dataVersion = 1;
			t.columns.Add(new ColumnModel() { name = "nameSpace", dataVersion = 1, caption = "Przestrzeń", type = "varchar(255)" });
			t.columns.Add(new ColumnModel() { name = "layoutName", dataVersion = 1, caption = "Nazwa", type = "varchar(255)" });
			t.columns.Add(new ColumnModel() { name = "layoutData", dataVersion = 1, caption = "Dane", type = "text" });
			// The composite key lets one layout name repeat across namespaces, but each namespace
			// and name pair only once.
			t.constraints.Add("PRIMARY KEY (nameSpace, layoutName)");
			model.tables.Add(t);

			return model;
		}
	}
}
