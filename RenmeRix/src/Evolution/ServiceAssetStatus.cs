namespace RenmeRix.Evolution
{
    // Purpose: this is the asset status entity class. 
    public class ServiceAssetStatus : ServiceCode
    {
        // Link to new service asset status
        public ServiceAssetStatus() : base() { this.SetField("cType", "ASS"); }

        // Link to existing service asset status.
        public ServiceAssetStatus(int Id) : base(Id) { }

        // Link to existing service asset status based on code.
        public ServiceAssetStatus(string Code) : base(Code, "ASS") { }

        public static ServiceAssetStatus GetByCode(string code)
        {
            return new ServiceAssetStatus(code);
        }

    }
    // Purpose: this is the asset units entity class. 
    public class ServiceUnits : ServiceCode
    {
        // Link to new service asset units
        public ServiceUnits() : base() { this.SetField("cType", "USA"); }

        // Link to existing service asset units.
        public ServiceUnits(int Id) : base(Id) { }

        // Link to existing service asset units based on code.
        public ServiceUnits(string Code) : base(Code, "USA") { }

        public static ServiceUnits GetByCode(string code)
        {
            return new ServiceUnits(code);
        }
    }
    // Purpose: this is the asset business unit entity class.
    public class BusinessUnit : ServiceCode
    {
        // Link to new service business unit.
        public BusinessUnit() : base() { this.SetField("cType", "DEP"); }

        // Link to existing service business unit.
        public BusinessUnit(int Id) : base(Id) { }

        // Link to existing service business unit based on code.
        public BusinessUnit(string Code) : base(Code, "DEP") { }

        public static BusinessUnit GetByCode(string code)
        {
            return new BusinessUnit(code);
        }
    }
}
