namespace TORRITIX
{
	/// <summary>
	/// Interfaz utilizada para guardar y restablecer algunas características de un tipo de dato específico.
	/// Sirve para que no importa de qué tipo de objeto visual sea, puede almacenar y restablecer
	/// los tipos de datos personalizables.
	/// </summary>
	public interface iLayout
	{
		/// <summary>
		/// Returns the saved form of the settings that LayoutRestore takes back.
		/// </summary>
		string LayoutBackup();
		void LayoutRestore(string layoutData);
		string GetLayoutName();
	}
}
