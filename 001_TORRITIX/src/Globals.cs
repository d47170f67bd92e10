using System;
using System.Collections.Generic;
using System.Globalization;

namespace TORRITIX
{
	/// <summary>
	/// Country and currency lists built from the framework's culture data.
	/// </summary>
	public static class Globals
	{
		/// <summary>
		/// One entry a region, ordered by the two-letter code.
		/// </summary>
		public static CountryInfo[] CountryArray
		{
			get
			{
				SortedDictionary<string, CountryInfo> countries = new SortedDictionary<string, CountryInfo>();
				foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
				{
					RegionInfo region;
					try
					{
						region = new RegionInfo(culture.Name);
					}
					catch (ArgumentException)
					{
						continue;
					}
					if (region.TwoLetterISORegionName.Length != 2 || countries.ContainsKey(region.TwoLetterISORegionName))
					{
						continue;
					}
					countries.Add(region.TwoLetterISORegionName, new CountryInfo
					{
						TwoLetterISORegionName = region.TwoLetterISORegionName,
						DisplayName = region.DisplayName,
						ISOCurrencySymbol = region.ISOCurrencySymbol,
						CurrencyEnglishName = region.CurrencyEnglishName,
						CurrencyNativeName = region.CurrencyNativeName,
						CurrencySymbol = region.CurrencySymbol,
						LanguageName = culture.Parent.DisplayName
					});
				}
				return new List<CountryInfo>(countries.Values).ToArray();
			}
		}

		public static CountryInfo[] GetCountryArray(string[] isocodes)
		{
			List<string> codes = new List<string>(isocodes);
			return Array.FindAll(CountryArray, c => codes.Contains(c.TwoLetterISORegionName));
		}

		/// <summary>
		/// The currencies of the given countries, keyed by ISO symbol; the first country of a
		/// currency gives its names.
		/// </summary>
		public static Dictionary<string, CurrencyInfo> GetCustomCurrencyCollection(CountryInfo[] countries)
		{
			Dictionary<string, CurrencyInfo> currencies = new Dictionary<string, CurrencyInfo>();
			foreach (CountryInfo country in countries)
			{
				if (!currencies.ContainsKey(country.ISOCurrencySymbol))
				{
					currencies.Add(country.ISOCurrencySymbol, new CurrencyInfo
					{
						ISOCurrencySymbol = country.ISOCurrencySymbol,
						CurrencySymbol = country.CurrencySymbol,
						CurrencyNativeName = country.CurrencyNativeName,
						CurrencyEnglishName = country.CurrencyEnglishName
					});
				}
			}
			return currencies;
		}

		public static Dictionary<string, CurrencyInfo> GetAllCurrencyCollection()
		{
			return GetCustomCurrencyCollection(CountryArray);
		}

		/// <summary>
		/// The currencies of Poland and its main trading partners.
		/// </summary>
		public static Dictionary<string, CurrencyInfo> GetImportantCurrencyCollection()
		{
			return GetCustomCurrencyCollection(GetCountryArray(new string[] { "PL", "DE", "US", "GB", "CH" }));
		}
	}
}
