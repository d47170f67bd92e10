using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace TORRITIX
{
    /// <summary>
    /// Źródło danych skalarnych
    /// </summary>
    public class ScalarDataSource
    {
        int mvarAttributes = 0;
        /// <summary>
        /// Atrybuty
        /// </summary>
        public int Attributes
        {
            get { return mvarAttributes; }
            set { mvarAttributes = value; }
        }

        /// <summary>
        /// Klonuje bieżący obiekt
        /// </summary>
        /// <returns>klon bieżącego obiektu</returns>
        public ScalarDataSource Clone()
        {
            ScalarDataSource r = new ScalarDataSource();
            r.Attributes = mvarAttributes;
            // Values are copied by reference, so the clone shares any mutable value objects with
            // the original.
            foreach (DictionaryEntry de in mvarScalars)
                r.Add((string)de.Key, de.Value);
            return r;
        }

        #region Okno Bazy Danych

        protected ListDictionary mvarScalars = new ListDictionary();

     	#endregion Okno Bazy Danych

        /// <summary>
        /// Tworzy nowy obiekt <see cref="ScalarDataSource"/>
        /// </summary>
        public ScalarDataSource()
        {
        }

        public ScalarDataSource(DataRow row)
        {
            if (row != null)
            {
                // ListDictionary.Add throws on a duplicate key, so two columns whose names differ
                // only by case make this constructor fail.
                for (int i = 0; i < row.Table.Columns.Count; i++)
                    mvarScalars.Add(row.Table.Columns[i].ColumnName.ToLower(), row[i]);
            }
        }

        public ScalarDataSource(SqlDataReader dtr)
        {
            this.Fill(dtr);
        }

        public ListDictionary Scalars
        {
            get { return mvarScalars; }
        }

        /// <summary>
        /// Zwraca liczbę wartości skalarnych do wyrażenia wewnętrznego SQL
        /// </summary>
        public int Count
        {
            get { return mvarScalars.Count; }
        }

        /// <summary>
        /// Uzupełnia skalary danymi z wskazanego czytnika
        /// </summary>
        public void Fill(SqlDataReader dtr)
        {
            // Only the first row of the reader is read; with no rows nothing is added.
            if (dtr.Read())
                for (int i = 0; i < dtr.FieldCount; i++)
                    this.Add(dtr.GetName(i).ToLower(), dtr.GetValue(i));
        }

        /// <summary>
        /// Scala skalary z innym źródłem danych (działa jak przyłączenie tabeli)
        /// </summary>
        public void Merge(ScalarDataSource sds)
        {
            // Keys from the other source replace equal keys here, so the merged-in values win.
            foreach (DictionaryEntry de in sds.Scalars)
                this.Add((string)de.Key, de.Value);
        }

        /// <summary>
        /// Dodaje wartość skalarną do wyrażenia wewnętrznego SQL
        /// </summary>
        public object Add(string key, Object value)
        {
            if (!mvarScalars.Contains(key.ToLower()))
            {
                mvarScalars.Add(key.ToLower(), value);
                return value;
            }

            // Existing keys are overwritten rather than duplicated; the value passed in is
            // returned either way.
            mvarScalars[key.ToLower()] = value;
            return value;
        }

        /// <summary>
        /// Określa, czy wskazana wartość skalarna istnieje.
        /// </summary>
        public bool Contains(string key)
        {
            return mvarScalars.Contains(key.ToLower());
        }

        /// <summary>
        /// Określa, czy wskazana wartość skalarna istnieje i jest danego typu.
        /// </summary>
        /// <returns>true, jeżeli dana istnieje i jest danego typu; w przeciwnym wypadku false</returns>
        public bool Contains(string key, Type type)
        {
            // A DBNull value counts as matching any type, so a database NULL passes the check.
            return mvarScalars.Contains(key.ToLower()) && (type.IsInstanceOfType(mvarScalars[key.ToLower()]) || mvarScalars[key.ToLower()] is DBNull);
        }

        /// <summary>
        /// Uwaga: metoda nie testowana
        /// </summary>
        public void HtmlEncode()
        {
            // Keys are collected first because assigning to the dictionary while enumerating it
            // would invalidate the enumerator.
            List<string> keys = new List<string>();

            foreach (DictionaryEntry c in mvarScalars)
                if (c.Value is string)
                    keys.Add((string)c.Key);

            for (int i = 0; i < keys.Count; i++)
                mvarScalars[keys[i]] = System.Net.WebUtility.HtmlEncode((string)mvarScalars[keys[i]]);
        }

        ///<summary>
        /// Zwraca lub ustawia wartosc skalarna dla wskazanej nazwy klucza
        ///</summary>
        ///<param name="key">nazwa klucza</param>
        public object this[string key]
        {
			// Keys are lower-cased on every access, so lookups are case-insensitive; a missing key
			// returns null.
			get { return mvarScalars[key.ToLower()]; }
            set { mvarScalars[key.ToLower()] = value; }
        }

        ///<summary>
        /// Zwraca wartość skalarną
        ///</summary>
        ///<param name="key">nazwa klucza</param>
        ///<returns>wartość skalarna</returns>
        public object GetValue(string key)
        {
            return mvarScalars[key.ToLower()];
        }

        public object GetValue(string key, Type type)
        {
            if (type != null)
            {
                // A value of another type yields null, which cannot be told apart from a missing
                // key.
                if (type.IsInstanceOfType(mvarScalars[key.ToLower()]) || mvarScalars[key.ToLower()] is DBNull)
                    return mvarScalars[key.ToLower()];
                else
                    return null;
            }

            return this.GetValue(key);
        }

        ///<summary>
        /// Zwraca wartść skalarną zarzutowaną na ciąg znaków. Jeżeli skala jest pusta to zostanie zwrócony pusty ciąg znaków
        ///</summary>
        ///<param name="key">nazwa klucza</param>
        ///<returns>wartość skalarna</returns>
        public string GetStringValue(string key)
        {
            if (mvarScalars[key.ToLower()] is string)
                return (string)mvarScalars[key.ToLower()];

            // A missing key, null or DBNull all become an empty string.
            if (mvarScalars[key.ToLower()] == null || mvarScalars[key.ToLower()] == DBNull.Value)
                return "";

            return mvarScalars[key.ToLower()].ToString();
        }

        public object GetNotNullValue(string key, Object nullvalue)
        {
            object res = mvarScalars[key.ToLower()];
            // Both null and DBNull are replaced by the given fallback value.
            return (res == null || res == DBNull.Value) ? nullvalue : res;
        }

        public bool SetValue(string key, object value)
        {
            // Only keys that already exist are updated; a missing key or a null value returns
            // false and changes nothing.
            if (mvarScalars.Contains(key.ToLower()) && value != null)
            {
                object target;

                // When both the stored and new values are non-null, non-DBNull and of different
                // types, the new value is converted to the stored type, so a stored int plus "5"
                // keeps an int 5. A failed conversion throws from Convert.ChangeType.
                if (mvarScalars[key.ToLower()] != null && mvarScalars[key.ToLower()].GetType() != value.GetType() && mvarScalars[key.ToLower()] != DBNull.Value && value != DBNull.Value)
                    target = Convert.ChangeType(value, mvarScalars[key.ToLower()].GetType());
                else
                    target = value;

                if (target != null)
                {
                    mvarScalars[key.ToLower()] = target;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Zawiera wizualną reprezentację obiektu
        /// </summary>
        public string _visual
        {
            get { return this.ToString(); }
        }

        /// <summary>
        /// Zwraca diagnostyczną reprezentację obiektu w postaci tekstowej
        /// </summary>
        /// <returns>tekst</returns>
        public new string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (DictionaryEntry de in mvarScalars)
            {
                string temp = "";

                if (de.Value != null)
                    if (de.Value == DBNull.Value)
                    {
                        sb.Append("<dbnull>");
                        temp = "<dbnull>";
                    }
                    else
                    {
                        sb.AppendFormat("({0}) ", de.Value.GetType().ToString());
                        temp = de.Value.ToString();
                    }
                else
                {
                    sb.Append("<null>");
                    temp = "<null>";
                }

                sb.Append(de.Key.ToString());
                sb.Append(" = ");
                sb.Append(temp);
                sb.Append("\n");
            }

            return sb.ToString();
        }
    }
}
