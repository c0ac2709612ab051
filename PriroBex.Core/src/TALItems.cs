/*
 * Declares TALFaculty and TALDepartment as empty subclasses of DoubleNamedObj.
 */
namespace PriroBex.Core
{
    using PriroBex.Core.Model;

    public class TALFaculty : DoubleNamedObj { }

    public class TALDepartment : DoubleNamedObj { }
}
