/*
 * A priority entry in the code master. New instances get cType "PRI" and lookups by code match
 * only that type. Lookup by id is passed to the base class and loads any code-master row without a
 * type check.
 */
namespace RenmeRix.Evolution
{
    public class ServicePriority : ServiceCode
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServicePriority()
        {
            SetField("cType", "PRI");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServicePriority(int Id) : base(Id) { }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServicePriority(string Code) : base(Code, "PRI") { }

        #endregion

        #region Methods

        public static ServicePriority GetByCode(string code)
        {
            return new ServicePriority(code);
        }

        #endregion
    }
}
