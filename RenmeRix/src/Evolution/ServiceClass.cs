/*
 * A class entry in the code master with cType "CLA"; makes and models refer to it by id.
 */
using System;

namespace RenmeRix.Evolution
{
    public class ServiceClass : ServiceCode
    {
        #region Constructors

        /// <summary>
        /// Used when creating a new instance
        /// </summary> 
        public ServiceClass()
        {
            SetField("cType", "CLA");
        }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceClass(int Id) : base(Id) { }

        /// <summary>
        /// Used when loading an existing instance from the database
        /// </summary> 
        public ServiceClass(string Code) : base(Code, "CLA") { }

        #endregion

        #region Methods

        /// <summary>
        /// A blank or all-space code gives null instead of an exception. A null code throws on
        /// Trim, and an unmatched code throws from the constructor.
        /// </summary>
        public static ServiceClass GetByCode(string code)
        {
            if (code.Trim() == "") return null;

            return new ServiceClass(code);
        }

        #endregion
    }
}
