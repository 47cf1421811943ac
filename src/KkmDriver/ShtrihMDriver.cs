/*
 * Init creates one DrvFR driver object and records its version; Fptr hands out that same object.
 */
using DrvFRLib;

namespace KkmDriver
{
    class ShtrihMDriver
    {

        DrvFR instance;
        public string version;

        public void Init()
        {
            instance = new DrvFRClass();
            version = instance.DriverVersion;
        }

        /// <summary>
        /// Returns null before Init runs; calling Init again replaces the stored instance.
        /// </summary>
        public DrvFR Fptr()
        {
            return instance;
        }
    }
}
