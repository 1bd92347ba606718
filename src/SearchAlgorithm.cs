/*
 * Comparison modes for searches, with Equal as zero; serialisation goes through
 * SecuredEnumConverter.
 */
using Newtonsoft.Json;



[JsonConverter(typeof(SecuredEnumConverter<SearchAlgorithm>))]
public enum SearchAlgorithm
{	
	Equal, 
	GreaterThenEqual, 
	GreaterThen, 
	LeaserThen, 
	LeaserThenEqual
}
