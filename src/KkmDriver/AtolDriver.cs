/*
 * Wraps one Atol Drivers10 IFptr instance for a cash register and holds lookup tables that pair
 * integer setting codes with Russian display labels for device models, connection types, baud
 * rates, data bits, stop bits and parity. Init must run before Fptr returns anything but null. If
 * it succeeds, version holds the driver's version string; if it fails, version holds a readable
 * error message instead.
 */
using System;
using System.Collections.Generic;
using Atol.Drivers10.Fptr;

namespace KkmDriver
{
    class AtolDriver
    {
        private IFptr instance;
        public string version;

        /// <summary>
        /// Any exception while creating the Fptr or reading its version is swallowed, so callers
        /// must check the version text or a null Fptr() rather than catch errors.
        /// </summary>
        public void Init()
        {
            try
            {
                instance = new Fptr("KKT1", null);
                version = instance.version();
            }
            catch (System.Exception)
            {
                version = "Драйвер ККТ не обнаружен!";
            }
        }

        public IFptr Fptr()
        {
            return instance;
        }


        public Dictionary<int, String> Devices = new Dictionary<int, String>()
        {
            { 93, "АТОЛ 1Ф" },
  { 67, "АТОЛ 11Ф" },
  { 78, "АТОЛ 15Ф" },
  { 81, "АТОЛ 20Ф" },
  { 63, "АТОЛ 22Ф" },
  { 57, "АТОЛ 25Ф" },
  { 87, "АТОЛ 27Ф" },
  { 61, "АТОЛ 30Ф" },
  { 77, "АТОЛ 42ФС" },
  { 80, "АТОЛ 50Ф" },
  { 64, "АТОЛ 52Ф" },
  { 62, "АТОЛ 55Ф" },
  { 75, "АТОЛ 60Ф" },
  { 69, "АТОЛ 77Ф" },
  { 72, "АТОЛ 90Ф" },
  { 82, "АТОЛ 91Ф" },
  { 84, "АТОЛ 92Ф" },
  { 86, "АТОЛ Sigma 10" },
  { 90, "АТОЛ Sigma 7Ф" },
  { 91, "АТОЛ Sigma 8Ф" }, 
  { 76, "Казначей ФА" }
};

        public Dictionary<int, String> TypesConnected = new Dictionary<int, String>()
        {
            { 0, "COM" },
  { 1, "USB" },
  { 2, "TCP/IP" }
};

        public Dictionary<int, String> BaudRates = new Dictionary<int, String>()
        {
            { 1200, "1200" },
  { 2400, "2400" },
  { 4800, "4800" },
  { 9600, "9600" },
  { 19200, "19200" },
  { 38400, "38400" },
  { 57600, "57600" },
  { 115200, "115200" },
  { 230400, "230400" },
  { 460800, "460800" },
  { 921600, "921600" }
};
        public Dictionary<int, String> DataBits = new Dictionary<int, String>()
        {
            { 7, "7 бит" },
  { 8, "8 бит" }
};

        /// <summary>
        /// Keys are not bit counts: key 0 means one stop bit, key 1 means 1.5 and key 2 means two.
        /// </summary>
        public Dictionary<int, String> StopBitCount = new Dictionary<int, String>()
        {
            { 0, "1 бит" },
  { 1, "1.5 бита" },
  { 2, "2 бита" }
};

        public Dictionary<int, String> Parity = new Dictionary<int, String>()
        {
            { 0, "нет" },
  { 1, "четность" },
  { 2, "нечетность" },
  { 3, "установлена" },
  { 4, "сброшена" }
};

    }





}
