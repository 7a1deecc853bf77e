/*
 * Base for types that write themselves to and read themselves from LitJson JsonData, with static
 * helpers that move lists and dictionaries across that boundary. Subclasses override toJSON and
 * parseJSON; the defaults log an error and return null or false. List2JsonArray and JsonArray2List
 * call into those overrides for element types derived from this class, while the typed list
 * readers keep only elements of the matching JSON type. Null input, or input that is not an array
 * or object, is logged as a warning and yields an empty array, list or dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;
using System.Reflection;

public abstract class MyJsonObject
{
	const bool CONVERT_ENUM_TO_INT = true;

	public MyJsonObject() 
	{

	}

	public virtual JsonData toJSON() 
	{ 
		logError( "the toJSON methold should be overwritten." );
		return null;
	}

	public virtual bool parseJSON( JsonData obj )
	{
		logError( "the parseJSON methold should be overwritten." );
		return false;
	}

	public static JsonData List2JsonArray<T>( List<T> aList )
	{
		JsonData jsonarr = new JsonData();
		// Typed as an array up front, so a null or empty list still yields an empty array.
		jsonarr.SetJsonType( JsonType.Array );

		if( aList != null )
		{
			foreach( var jsonobj in aList )
			{
				JsonData objData = null;

				if( typeof(T) == typeof(JsonData) ) 
				{
					objData = (JsonData)Convert.ChangeType( jsonobj, typeof(JsonData) );
				}
				else if( typeof(T).IsEnum )
				{
					// Enums are stored by number, e.g. an element whose underlying value is 2
					// becomes the integer 2.
					objData = new JsonData( (int)Convert.ToInt32(jsonobj) );
				}
				else if( typeof(MyJsonObject).IsAssignableFrom( typeof(T) ) )
				{
					var obj = jsonobj as MyJsonObject;
					if( obj != null )
					{
						objData = obj.toJSON();
					}
					else
					{
						// A null element is warned about and still added as a null entry, keeping
						// positions aligned with the list.
						logWarning( "jsonobj is null!" );
					}
				}
				else
				{
					// Other types are probed by reflection for a public toJSON method; a type
					// without one is wrapped directly in JsonData.
					var methodName = "toJSON";
					var method = typeof(T).GetMethod( methodName );
					if( method != null )
					{
						MethodInfo genericTypeMethod = null;
						if( method.IsGenericMethod )
						{
							genericTypeMethod = method.MakeGenericMethod(new Type[]{});
							if( genericTypeMethod != null )
							{
								objData = (JsonData)genericTypeMethod.Invoke( jsonobj, null );
							}
							else
							{
								logWarning( "cannot get generic method. methodName: "+ methodName );
							}
						}
						else
						{
							logWarning( "the method is not a generic method. methodName: "+ methodName );
						}
					}
					else
					{
						objData = new JsonData( (object)jsonobj );
					}
				}

				jsonarr.Add( objData );
			}
		}
		else
		{
			logWarning( "the list parameter is null!" );
		}
		
		return jsonarr;
	}

	public static List<T> JsonArray2List<T>(JsonData aData)
	{
		List<T> lst = new List<T>();
		if( aData != null && aData.IsArray )
		{
			var arr = aData.AsArray;
			foreach( var jsonobj in arr )
			{
				if( typeof(T).IsSubclassOf( typeof(MyJsonObject) ) )
				{
					// T needs a public parameterless constructor; the instance is added before
					// parseJSON runs, so it stays in the list even when parsing returns false.
					T t = (T)Activator.CreateInstance(typeof(T));
					lst.Add( t );
					var obj = t as MyJsonObject;
					obj.parseJSON( jsonobj );
				}
				else
				{
					// Elements are skipped one by one here, so a T that does not derive from this
					// class gives an empty list and one warning per element.
					logWarning( "the object is not a MuJsonObject!" );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null or not a array." );
		}
		return lst;
	}

	public static List<bool> JsonArray2BoolList(JsonData aData)
	{
		List<bool> lst = new List<bool>();
		if( aData != null && aData.IsArray )
		{
			var arr = aData.AsArray;
			foreach( var jsonobj in arr )
			{
				// Non-boolean elements are skipped silently, so [true, 1, false] gives [true,
				// false]; the int, double and string readers below filter the same way.
				if( jsonobj.IsBoolean )
				{
					lst.Add( jsonobj.AsBool );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null or not a array." );
		}
		return lst;
	}

	public static List<int> JsonArray2IntList(JsonData aData)
	{
		List<int> lst = new List<int>();
		if( aData != null && aData.IsArray )
		{
			var arr = aData.AsArray;
			foreach( var jsonobj in arr )
			{
				if( jsonobj.IsInt )
				{
					lst.Add( jsonobj.AsInt );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null or not a array." );
		}
		return lst;
	}

	public static List<double> JsonArray2DoubleList(JsonData aData)
	{
		List<double> lst = new List<double>();
		if( aData != null && aData.IsArray )
		{
			var arr = aData.AsArray;
			foreach( JsonData jsonobj in arr )
			{
				if( jsonobj.IsDouble )
				{
					lst.Add( (double)jsonobj.AsDouble );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null or not a array." );
		}
		return lst;
	}

	public static List<string> JsonArray2StringList(JsonData aData)
	{
		List<string> lst = new List<string>();
		if( aData != null && aData.IsArray )
		{
			var arr = aData.AsArray;
			foreach( JsonData jsonobj in arr )
			{
				if( jsonobj.IsString )
				{
					lst.Add( jsonobj.AsString );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null or not a array." );
		}
		return lst;
	}

	public static List<T> JsonArray2EnumList<T>(JsonData aData)
	{
		List<T> lst = new List<T>();
		if( aData != null && aData.IsArray )
		{
			var arr = aData.AsArray;
			foreach( JsonData jsonobj in arr )
			{
				if( jsonobj.IsInt )
				{
					// Only integer elements are read; each one is turned into T by
					// Utils.getEnumFromInt.
					T t = Utils.getEnumFromInt<T>( jsonobj.AsInt );
					lst.Add( t );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null or not a array." );
		}
		return lst;
	}

	public static JsonData Dic2JsonObject<K,V>( Dictionary<K,V> aDic )
	{
		JsonData jsonObj = new JsonData();
		jsonObj.SetJsonType( JsonType.Object );
		
		if( aDic != null )
		{
			foreach( var key in aDic.Keys )
			{				
				string jkey = null;
				var val = aDic [key];
				
				if( typeof(K) == typeof(string) ) 
				{
					jkey = key.ToString();
				}
				else if( typeof(K).IsEnum )
				{
					// Enum keys are written as their number in text, e.g. a key whose value is 3
					// becomes "3", the form JsonObject2Dic<K,V> passes to getEnumFromIntString.
					jkey = Utils.enum2Int( key ).ToString();
				}
				else
				{
					jkey = key.ToString();
				}

				JsonData value = null;
				if( typeof(V) == typeof(JsonData) ) 
				{
					value = (JsonData)Convert.ChangeType( val, typeof(JsonData) );
				}
				else
				{
					value = new JsonData( val );
				}
				
				// Written through the indexer, so two keys with the same text leave only the later
				// value.
				jsonObj [jkey] = value;
			}
		}
		else
		{
			logWarning( "the dictionary parameter is null!" );
		}
		
		return jsonObj;
	}

	public static Dictionary<string,int> JsonObject2Dic(JsonData aData)
	{
		Dictionary<string,int> dic = new Dictionary<string,int>();
		if( aData != null && aData.IsObject )
		{
			var obj = aData.AsObject;
			
			foreach( var key in obj.Keys )
			{
				JsonData value = obj [key];
				
				var k = key;
				var v = 0;

				// Only integer values are kept; strings, floats and nested objects are warned
				// about and left out.
				if( value.IsInt )
				{
					v = value.AsInt;
				
					if( !dic.ContainsKey( k ) )
					{
						dic.Add( k, v );
					}
					else
					{
						logWarning( "already have a same key: "+ k.ToString() );
					}
				}
				else
				{
					logWarning( "the value is not a integer, cannot handle it..." );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null!" );
		}

		return dic;
	}

	public static Dictionary<K,V> JsonObject2Dic<K,V>(JsonData aData)
	{
		Dictionary<K,V> dic = new Dictionary<K,V>();
		if( aData != null && aData.IsObject )
		{
			var obj = aData.AsObject;
			
			foreach( var key in obj.Keys )
			{
				JsonData value = obj [key];

				// Only enum, int and string keys are converted. For any other key type, and for unparsable
				// int keys, k stays default, so later entries collide with it.
				K k = default(K);
				if( typeof(K).IsEnum )
				{
					k = Utils.getEnumFromIntString<K>( key );
				}
				else if( typeof(K) == typeof(string) )
				{
					k = (K)(object)key;
				}
				else if( typeof(K) == typeof(int) )
				{
					var n = 0;
					if( Int32.TryParse( key, out n ) )
					{
						k = (K)Convert.ChangeType( n, typeof(K) );
					}
				}
				
				bool bSuccess = false;
				V v = default(V);
				if( value.IsString )
				{
					// Values are converted to V with Convert.ChangeType, which throws when they
					// cannot be converted: for an int V, the string "5" becomes 5, but "abc"
					// throws.
					v = (V)Convert.ChangeType( value.AsString, typeof(V) );
					bSuccess = true;
				}
				else if( value.IsInt )
				{
					v = (V)Convert.ChangeType( value.AsInt, typeof(V) );
					bSuccess = true;
				}
				else if( value.IsBoolean )
				{
					v = (V)Convert.ChangeType( value.AsBool, typeof(V) );
					bSuccess = true;
				}
				else if( value.IsObject )
				{
					v = (V)Convert.ChangeType( value.AsObject, typeof(V) );
					bSuccess = true;
				}
				else
				{
					// Doubles and arrays reach this branch and are not added.
					logWarning( "the value is not a integer, cannot handle it..." );
				}

				// The first entry for a key wins; later ones are only logged.
				if( bSuccess && !dic.ContainsKey( k ) )
				{
					dic.Add( k, v );
				}
				else
				{
					logWarning( "already have a same key: "+ k.ToString() );
				}
			}
		}
		else
		{
			logWarning( "the array parameter is null!" );
		}
		
		return dic;
	}

	public static void log( string str )
	{
		Utils.log( str );
	}
	public static void logWarning( string str )
	{
		Utils.logWarning( str );
	}
	public static void logError( string str )
	{
		Utils.logError( str );
	}
}
