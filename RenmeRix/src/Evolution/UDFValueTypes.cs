/*
 * The iFieldType codes of user-defined fields in _rtblUserDict (0 is text), as UDF.LoadPO_UDFs reads them back.
 */
namespace RenmeRix.Evolution
{
    public enum UDFValueTypes
    {
        Int = 1,
        Double = 2,
        Date = 3,
        Boolean = 4,
        Lookup = 5
    }
}
