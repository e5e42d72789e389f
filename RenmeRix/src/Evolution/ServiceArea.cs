/*
 * An area entry in the code master. New instances are stamped with cType "ARE" and code lookups
 * filter on that type. The id constructor does not check the type, so any code-master id loads.
 */
namespace RenmeRix.Evolution
{
    public class ServiceArea : ServiceCode
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceArea()
        {
            SetField("cType", "ARE");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceArea(int Id) : base(Id) { }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceArea(string Code) : base(Code, "ARE") { }

        #endregion

        #region Methods

        public static ServiceArea GetByCode(string code)
        {
            return new ServiceArea(code);
        }

        #endregion
    }
}
