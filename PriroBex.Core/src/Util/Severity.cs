/*
 * Six severity levels, valued in order from 0 (Debug) to 5 (Fatal).
 */
namespace PriroBex.Core.Util
{
    public enum Severity
    {
        Debug, Info, Warning, Error, Critical, Fatal
    }
}
