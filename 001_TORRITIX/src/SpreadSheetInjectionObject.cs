/*
 * Holds a DataView together with a sheet name, a sheet row number and a dictionary from strings to
 * integers. It only stores these values.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TORRITIX
{
    public class SpreadSheetInjectionObject
    {
        private string scheetName;
        private System.Data.DataView dataView;
        private int scheetRow;
        private Dictionary<String, int> columnsMap = new Dictionary<string, int>();
        public Dictionary<String, int> ColumnsMap { get => columnsMap; set => columnsMap = value; }
        public string ScheetName { get => scheetName; set => scheetName = value; }
        public DataView DataView { get => dataView; set => dataView = value; }
        public int ScheetRow { get => scheetRow; set => scheetRow = value; }
    }
}
