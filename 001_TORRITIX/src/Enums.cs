/*
 * A compression choice, and a three-state bool whose undefined member equals false.
 */
namespace TORRITIX
{
	public enum CompresionType
	{
		NoCompresion          = 0,
		GZipStream         = 1,
		DeflateStream      = 2,
	} 

	public enum bool3
	{
		bool3_false = 0,
		bool3_true = 1,
		bool3_default,
		bool3_undefinied = bool3_false
	}
}
