/*
 * An Evolution transaction code: one row of TrCodes (idTrCodes, Code, Description, iTaxAccountID).
 * Its tax account is the GL account (Accounts.AccountLink) whose invoice tax type order lines default to.
 */
namespace RenmeRix.Evolution
{
    public class TransactionCode : FieldData
    {
        public TransactionCode(int id)
        {
            LoadRow("SELECT * FROM TrCodes WHERE idTrCodes = @value", id, "Unable to find transaction code with id '" + id + "'");
        }

        public int Id => GetField<int>("idTrCodes");
        public Account TaxAccount => new Account(GetField<int>("iTaxAccountID"));
    }
}
