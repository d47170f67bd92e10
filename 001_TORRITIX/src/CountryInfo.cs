/*
 * Mutable structs of country and currency strings; CountryInfo repeats the currency fields so one
 * record carries both.
 */
namespace TORRITIX
{
	public struct CountryInfo
	{
		public string TwoLetterISORegionName;
		public string DisplayName;
		public string ISOCurrencySymbol;
		public string CurrencyEnglishName;
		public string CurrencyNativeName;
		public string CurrencySymbol;
		public string LanguageName;
	}

	public struct CurrencyInfo
	{
		public string ISOCurrencySymbol;
		public string CurrencySymbol;
		public string CurrencyNativeName;
		public string CurrencyEnglishName;
		public string TableName;
	}
}
