/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace RenmeRix.Evolution
{
    public class DBInvNum
    {
		#region Methods

        public DBInvNum()
        {
        }
		#endregion
    } //DBInvNum
} //RenmeRix.Evolution
