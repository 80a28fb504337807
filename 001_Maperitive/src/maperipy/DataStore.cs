using System;
using System.Collections.Generic;


using System.Globalization;
using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public static class DataStore {
        
        private static Dictionary<string, object> dataDict = new Dictionary<string, object>();
        private static Brejc.Rasters.IBitmapRasterFileLoader bitmapRasterFileLoader;

        public static void clear() {
            dataDict.Clear();
        }
        
        public static object fetch_data(string data_key, Func<object> fetch_func) {
            if (!dataDict.ContainsKey(data_key)) {
                dataDict[data_key] = fetch_func();
            }
            return dataDict[data_key];
        }
        
        public static Bitmap load_bitmap_raster(string file_name) {
            PythonHelper.Assert((file_name != null), "file_name is null");
            App.log(String.Format(CultureInfo.InvariantCulture, "Loading bitmap raster file '{0}'...", file_name));
            return new Bitmap(bitmapRasterFileLoader.ReadFromFile(file_name));
        }
        
        public static bool has_data(string key) {
            return dataDict.ContainsKey(key);
        }
        
        public static object get_data(string key) {
            return dataDict[key];
        }
        
        public static void store_data(string key, object data) {
            dataDict[key] = data;
        }

        internal static void Initialize(Brejc.Rasters.IBitmapRasterFileLoader bitmapRasterFileLoader) {
            DataStore.bitmapRasterFileLoader = bitmapRasterFileLoader;
        }
    }
}
