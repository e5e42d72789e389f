/*
 * Declares a FieldData subclass with only an empty parameterless constructor.
 */
namespace RenmeRix.Evolution
{
    public class DrCrTransaction : FieldData
    {
		#region Methods

        public DrCrTransaction()
        {
        }
		#endregion
    } //DrCrTransaction
} //RenmeRix.Evolution
