// Stand-in for the KKT vendor's .NET driver assembly Atol.Drivers10.Fptr: a register kept in
// memory that carries out the JSON tasks of LibKkm and appends what it "prints" to kkt-print.txt
// in the working directory. On Windows the vendor's assembly replaces it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Atol.Drivers10.Fptr
{
    public class Constants
    {
        public const int LIBFPTR_PARAM_JSON_DATA = 1;

        public const string LIBFPTR_SETTING_MODEL = "Model";
        public const string LIBFPTR_SETTING_PORT = "Port";
        public const string LIBFPTR_SETTING_COM_FILE = "ComFile";
        public const string LIBFPTR_SETTING_BAUDRATE = "BaudRate";
        public const string LIBFPTR_SETTING_BITS = "Bits";
        public const string LIBFPTR_SETTING_STOPBITS = "StopBits";
        public const string LIBFPTR_SETTING_PARITY = "Parity";
        public const string LIBFPTR_SETTING_IPADDRESS = "IPAddress";
    }

    public interface IFptr
    {
        string version();
        int setSingleSetting(string name, string value);
        int applySingleSettings();
        int open();
        int setParam(int paramId, string value);
        int processJson();
        string getParamString(int paramId);
        string errorDescription();
    }

    public class Fptr : IFptr
    {
        Dictionary<string, string> pending = new Dictionary<string, string>();
        Dictionary<string, string> settings = new Dictionary<string, string>();
        Dictionary<int, string> parameters = new Dictionary<int, string>();
        string error = "";
        bool opened, shiftOpen;
        int shiftNumber, documentNumber;
        decimal cash;

        /// <summary>
        /// Both arguments are ignored in this stub, which loads nothing. The vendor's class uses
        /// the library path to load its native driver library.
        /// </summary>
        public Fptr(string id, string libraryPath)
        {
        }

        public string version()
        {
            return GetType().Assembly.GetName().Version.ToString();
        }

        public int setSingleSetting(string name, string value)
        {
            pending[name] = value;
            return 0;
        }

        public int applySingleSettings()
        {
            foreach (var setting in pending)
                settings[setting.Key] = setting.Value;
            return 0;
        }

        /// <summary>
        /// Port codes are the keys of AtolDriver.TypesConnected: 0 is COM, 2 is TCP/IP.
        /// </summary>
        public int open()
        {
            if (Setting(Constants.LIBFPTR_SETTING_PORT) == "2" && Setting(Constants.LIBFPTR_SETTING_IPADDRESS) == "")
                return SetError("Не задан IP-адрес ККТ");
            if (Setting(Constants.LIBFPTR_SETTING_PORT) == "0" && Setting(Constants.LIBFPTR_SETTING_COM_FILE) == "")
                return SetError("Не задан COM-порт ККТ");
            opened = true;
            return SetError("Ошибок нет", 0);
        }

        public int setParam(int paramId, string value)
        {
            parameters[paramId] = value;
            return 0;
        }

        public string getParamString(int paramId)
        {
            string value;
            return parameters.TryGetValue(paramId, out value) ? value : "";
        }

        public string errorDescription()
        {
            return error;
        }

        public int processJson()
        {
            if (!opened)
                return SetError("Соединение с ККТ не установлено");
            JObject task = JObject.Parse(getParamString(Constants.LIBFPTR_PARAM_JSON_DATA));
            string type = (string)task["type"];
            JObject answer = new JObject();
            decimal? delta = null;
            switch (type)
            {
                case "openShift":
                case "closeShift":
                    if (shiftOpen == (type == "openShift"))
                        return SetError(shiftOpen ? "Смена уже открыта" : "Смена не открыта");
                    shiftOpen = !shiftOpen;
                    shiftNumber += shiftOpen ? 1 : 0;
                    documentNumber++;
                    Print((shiftOpen ? "ОТКРЫТИЕ" : "ЗАКРЫТИЕ") + " СМЕНЫ №" + shiftNumber);
                    break;
                case "cashIn":
                case "cashOut":
                    delta = (type == "cashIn" ? 1 : -1) * (decimal)task["cashSum"];
                    break;
                case "sell":
                case "buy":
                case "sellReturn":
                case "buyReturn":
                    decimal total = List(task, "items").Sum(i => (decimal)i["amount"]);
                    decimal paid = List(task, "payments").Sum(p => (decimal)p["sum"]);
                    decimal cashPaid = List(task, "payments").Where(p => (string)p["type"] == "cash").Sum(p => (decimal)p["sum"]);
                    if (paid < total)
                        return SetError("Оплата меньше итога чека");
                    delta = (type == "sell" || type == "buyReturn" ? 1 : -1) * (cashPaid - Math.Min(paid - total, cashPaid));
                    answer["total"] = total;
                    break;
                case "reportX":
                    Print("X-ОТЧЕТ, СМЕНА №" + shiftNumber + (shiftOpen ? " открыта" : " закрыта") + ", НАЛИЧНЫХ " + cash);
                    break;
                case "nonFiscal":
                    foreach (JToken item in List(task, "items"))
                        Print((string)item["text"]);
                    break;
                default:
                    return SetError("Неизвестный тип задания: " + type);
            }
            if (delta != null)
            {
                if (!shiftOpen)
                    return SetError("Смена не открыта");
                if (cash + delta < 0)
                    return SetError("Недостаточно наличных в денежном ящике");
                cash += delta.Value;
                documentNumber += answer["total"] != null ? 1 : 0;
                Print(type + " №" + documentNumber + ", " + task.ToString(Formatting.None));
            }
            answer["fiscalDocumentNumber"] = documentNumber;
            answer["fiscalDocumentDateTime"] = DateTime.Now.ToString("s");
            answer["shiftNumber"] = shiftNumber;
            answer["cashSum"] = cash;
            setParam(Constants.LIBFPTR_PARAM_JSON_DATA, answer.ToString(Formatting.None));
            return SetError("Ошибок нет", 0);
        }

        static IEnumerable<JToken> List(JObject task, string name)
        {
            return task[name] ?? new JArray();
        }

        string Setting(string name)
        {
            string value;
            return settings.TryGetValue(name, out value) ? value : "";
        }

        int SetError(string description, int code = -1)
        {
            error = description;
            return code;
        }

        static void Print(string text)
        {
            File.AppendAllText("kkt-print.txt", text + Environment.NewLine + Environment.NewLine);
        }
    }
}
