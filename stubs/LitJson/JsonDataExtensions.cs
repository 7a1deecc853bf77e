// Stand-in for the customised LitJson build the game was written against: the As* members that
// NuGet's LitJson 0.19.0 (the real package, referenced by Stubs.csproj) lacks, as C# 14 extension properties.
using System.Collections.Generic;

namespace LitJson
{
	public static class JsonDataExtensions
	{
		extension(JsonData data)
		{
			public int AsInt => data.IsInt ? (int)data : data.IsLong ? (int)(long)data : data.IsDouble ? (int)(double)data : int.Parse(data.ToString());
			public float AsFloat => (float)data.AsDouble;
			public double AsDouble => data.IsDouble ? (double)data : data.IsInt ? (int)data : data.IsLong ? (long)data : double.Parse(data.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			public bool AsBool => data.IsBoolean ? (bool)data : data.IsInt ? (int)data != 0 : bool.Parse(data.ToString());
			public string AsString => data.IsString ? (string)data : data.ToString();
			public List<JsonData> AsArray
			{
				get
				{
					var list = new List<JsonData>();
					for (int i = 0; i < data.Count; i++) list.Add(data[i]);
					return list;
				}
			}
			public IDictionary<string, JsonData> AsObject
			{
				get
				{
					var dic = new Dictionary<string, JsonData>();
					foreach (string key in ((System.Collections.IDictionary)data).Keys) dic[key] = data[key];
					return dic;
				}
			}
		}
	}
}
