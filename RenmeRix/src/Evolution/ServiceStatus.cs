/*
 * A status entry in the code master. New instances are stamped with cType "STA" and code lookups
 * match it; lookup by id loads the row whatever its type. ServiceRequest reads its status through the id constructor.
 */
namespace RenmeRix.Evolution
{
    public class ServiceStatus : ServiceCode
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceStatus()
        {
            SetField("cType", "STA");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceStatus(int Id) : base(Id) { }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceStatus(string Code) : base(Code, "STA") { }

        #endregion

        #region Methods

        public static ServiceStatus GetByCode(string code)
        {
            return new ServiceStatus(code);
        }

        #endregion
    }
}
