// Stand-in for MiniJSON: Json.Deserialize hands the parsing on to System.Text.Json and gives objects as
// IDictionary, arrays as IList, strings, numbers (long or double), booleans and null; null for text that is not JSON.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize( string json )
		{
			try
			{
				using( JsonDocument document = JsonDocument.Parse( json ) )
					return Convert( document.RootElement );
			}
			catch( JsonException )
			{
				return null;
			}
		}

		static object Convert( JsonElement element )
		{
			switch( element.ValueKind )
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dictionary = new Dictionary<string, object>( );
				foreach( JsonProperty property in element.EnumerateObject( ) )
					dictionary[property.Name] = Convert( property.Value );
				return dictionary;
			case JsonValueKind.Array:
				List<object> list = new List<object>( );
				foreach( JsonElement item in element.EnumerateArray( ) )
					list.Add( Convert( item ) );
				return list;
			case JsonValueKind.String:
				return element.GetString( );
			case JsonValueKind.Number:
				long number;
				return element.TryGetInt64( out number ) ? (object)number : element.GetDouble( );
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
