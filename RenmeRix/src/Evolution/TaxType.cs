/*
 * An Evolution tax type: one row of TaxRate (idTaxRate, Code, Description, TaxRate as a percentage).
 */
namespace RenmeRix.Evolution
{
    public class TaxType : FieldData
    {
        public TaxType(int id)
        {
            LoadRow("SELECT * FROM TaxRate WHERE idTaxRate = @value", id, "Unable to find tax type with id '" + id + "'");
        }

        public TaxType(string code)
        {
            LoadRow("SELECT * FROM TaxRate WHERE Code = @value", code, "Unable to find tax type with code '" + code + "'");
        }

        public int Id => GetField<int>("idTaxRate");
        public string Code => GetField<string>("Code");
        public double TaxRate => GetField<double>("TaxRate");
    }
}
