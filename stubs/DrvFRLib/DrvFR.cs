// Stand-in for the Shtrih-M COM interop assembly DrvFRLib: it only reports its own version, so
// that ShtrihMDriver starts without the driver. On Windows the vendor's assembly replaces it.
namespace DrvFRLib
{
    public interface DrvFR
    {
        string DriverVersion { get; }
    }

    public class DrvFRClass : DrvFR
    {
        public string DriverVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }
    }
}
