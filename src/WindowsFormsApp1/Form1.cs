/*
 * Runs a settings window for a fiscal register driven through the ATOL driver, and turns jobs
 * fetched from a server into driver tasks. The constructor fills the drop-down lists from the
 * driver's tables. Connect opens the device and sets `connected`. From then on a 5-second timer
 * calls Poll whenever a server URL is entered. Poll GETs a job: a test-print job becomes a
 * non-fiscal document, and for a cash or box job each receipt is first POSTed back as busy and
 * then printed as a check or run as a shift or cash operation. Every driver call goes through
 * RunTask, which returns the driver's JSON answer or null after logging the error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Atol.Drivers10.Fptr;
using KkmDriver;
using Newtonsoft.Json;

namespace WindowsFormsApp1
{
    class Form1 : Form
    {
        public AtolDriver atol = new AtolDriver();
        public ShtrihMDriver shtrih = new ShtrihMDriver();
        /// <summary>
        /// Only Connect assigns this, from the result of open(). While it is false the timer tick
        /// skips polling, but RunTask can still be called.
        /// </summary>
        public bool connected;
        public Label versions = new Label();
        /// <summary>
        /// All of these except comPort hold KeyValuePair&lt;int, string&gt; items from the driver's
        /// tables, because Key unboxes the selected item to that type. comPort holds the plain
        /// port-name strings, which is why Connect reads its Text instead.
        /// </summary>
        public ComboBox model, portType, comPort, baudRate, bits, stopBits, parity;
        public TextBox ipAddress = new TextBox();
        public TextBox server = new TextBox();
        public Button connect = new Button();
        public Button xReport = new Button();
        public ListBox log = new ListBox();
        /// <summary>
        /// This is a Windows Forms timer, so each Tick and the whole Poll, web calls included, run
        /// on the UI thread and block the window while they wait.
        /// </summary>
        public Timer timer = new Timer();
        FlowLayoutPanel panel = new FlowLayoutPanel();

        /// <summary>
        /// Translates a receipt's operation_type in a box job into the driver task type. CashBox
        /// silently skips any receipt whose operation type is not a key here. A duplicate key would
        /// make the collection initializer throw when the type is first used.
        /// </summary>
        static Dictionary<int, string> BoxTypes = new Dictionary<int, string>()
        {
            { Libs.Constants.TYPE_OPERATION_BOX_OPEN, LibKkm.Constants.TYPE_OPEN },
            { Libs.Constants.TYPE_OPERATION_BOX_CLOSE, LibKkm.Constants.TYPE_CLOSE },
            { Libs.Constants.TYPE_OPERATION_BOX_VNES, LibKkm.Constants.TYPE_VNES },
            { Libs.Constants.TYPE_OPERATION_BOX_IZ, LibKkm.Constants.TYPE_IZ }
        };

        public Form1()
        {
            Text = "ККТ";
            Width = 900;
            Height = 500;
            // Both drivers must be initialised before their version properties are read on the
            // next line.
            atol.Init();
            shtrih.Init();
            versions.Text = "Драйвер АТОЛ: " + atol.version + "    Драйвер Штрих-М: " + shtrih.version;
            versions.Width = 860;
            panel.Controls.Add(versions);
            model = AddList("Модель", atol.Devices);
            portType = AddList("Порт", atol.TypesConnected);
            comPort = AddList("COM-порт", SerialPort.GetPortNames());
            baudRate = AddList("Скорость", atol.BaudRates);
            bits = AddList("Биты", atol.DataBits);
            stopBits = AddList("Стоп-биты", atol.StopBitCount);
            parity = AddList("Четность", atol.Parity);
            AddField("IP-адрес", ipAddress);
            AddField("Сервер", server);
            server.Width = 250;
            AddButton(connect, "Подключить", Connect);
            AddButton(xReport, "X-отчет", PrintXReport);
            panel.Dock = DockStyle.Top;
            panel.AutoSize = true;
            log.Dock = DockStyle.Fill;
            // log is added before panel, so it sits at the front of the z-order and is docked
            // last. It therefore fills only the space left under the top-docked panel.
            Controls.Add(log);
            Controls.Add(panel);
            // Without a driver instance the buttons are disabled, the driver's version text is
            // logged, and the method returns before starting the timer, so the form never polls.
            if (atol.Fptr() == null)
            {
                connect.Enabled = xReport.Enabled = false;
                Log(atol.version);
                return;
            }
            timer.Interval = 5000;
            // Both checks are needed: polling before Connect succeeds would only queue tasks the
            // driver refuses, and an empty URL would make every tick log a download error.
            timer.Tick += (sender, e) => { if (connected && server.Text != "") Poll(); };
            timer.Start();
        }

        ComboBox AddList(string label, IEnumerable items)
        {
            // DropDownList stops free typing, so SelectedItem is always one of the added items.
            // DisplayMember "Value" shows the text half of each KeyValuePair.
            ComboBox list = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Value" };
            foreach (object item in items)
                list.Items.Add(item);
            // Selecting the first item gives Key something to read even if the user touches
            // nothing. An empty table leaves SelectedItem null, and Key then throws when it
            // unboxes.
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
            AddField(label, list);
            return list;
        }

        void AddField(string label, Control control)
        {
            FlowLayoutPanel field = new FlowLayoutPanel { AutoSize = true };
            // The 6-pixel top padding lowers the label to roughly line up with the text of the
            // control beside it.
            field.Controls.Add(new Label { Text = label, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            field.Controls.Add(control);
            panel.Controls.Add(field);
        }

        void AddButton(Button button, string text, Action action)
        {
            button.Text = text;
            button.AutoSize = true;
            // Each call attaches another handler, so calling this twice for the same button would
            // run both actions on one click.
            button.Click += (sender, e) => action();
            panel.Controls.Add(button);
        }

        static string Key(ComboBox list)
        {
            // Returns the integer key of the selected pair as a string, the form the driver's
            // settings take. For example, a selected pair (2, "TCP/IP") gives "2".
            return ((KeyValuePair<int, String>)list.SelectedItem).Key.ToString();
        }

        public void Log(string text)
        {
            log.Items.Add(DateTime.Now.ToLongTimeString() + "  " + text);
            log.TopIndex = log.Items.Count - 1;
        }

        public void Connect()
        {
            IFptr fptr = atol.Fptr();
            // These calls only stage the settings. None of them takes effect until
            // applySingleSettings, and open() must come after that.
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_MODEL, Key(model));
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_PORT, Key(portType));
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_COM_FILE, comPort.Text);
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_BAUDRATE, Key(baudRate));
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_BITS, Key(bits));
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_STOPBITS, Key(stopBits));
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_PARITY, Key(parity));
            fptr.setSingleSetting(Constants.LIBFPTR_SETTING_IPADDRESS, ipAddress.Text);
            fptr.applySingleSettings();
            // A negative return means failure. The reason is read from errorDescription()
            // immediately, before any other driver call can replace it.
            connected = fptr.open() >= 0;
            Log(connected ? "ККТ подключена" : "Ошибка подключения: " + fptr.errorDescription());
        }

        /// <summary>
        /// Every driver task goes through here; on a driver error it logs the error and returns null.
        /// </summary>
        public string RunTask(object task)
        {
            IFptr fptr = atol.Fptr();
            // Null properties are left out of the JSON, so optional fields the caller never set
            // are absent from the task rather than sent as null. Examples are clientInfo, an unset
            // alignment, and a payment type that is not recognised.
            fptr.setParam(Constants.LIBFPTR_PARAM_JSON_DATA, JsonConvert.SerializeObject(task,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            if (fptr.processJson() < 0)
            {
                Log("Ошибка ККТ: " + fptr.errorDescription());
                return null;
            }
            // The driver writes its answer into the same JSON parameter that carried the task, so
            // the parameter is read back only after processJson succeeds.
            return fptr.getParamString(Constants.LIBFPTR_PARAM_JSON_DATA);
        }

        public void PrintXReport()
        {
            string answer = RunTask(new LibKkm.XReport { type = LibKkm.Constants.TYPE_X_REPORT });
            if (answer != null)
                Log("X-отчет напечатан: " + answer);
        }

        WebClient Web()
        {
            return new WebClient { Encoding = Encoding.UTF8 };
        }

        public void Poll()
        {
            try
            {
                // The whole job, including every POST and every driver call in HandleAnswer, runs
                // inside this try. Any exception therefore ends the current job with one log line,
                // and the timer keeps polling. An answer that fails IsSuccess is dropped without
                // logging.
                Libs.Result answer = JsonConvert.DeserializeObject<Libs.Result>(Web().DownloadString(server.Text));
                if (answer.IsSuccess())
                    HandleAnswer(answer.result);
            }
            catch (Exception e)
            {
                Log("Ошибка опроса сервера: " + e.Message);
            }
        }

        void HandleAnswer(Libs.result result)
        {
            if (result.type == Libs.Constants.TYPE_OPERATION_TEST_PRINT)
            {
                LibKkm.NonFiscalDocument document = new LibKkm.NonFiscalDocument { items = new List<LibKkm.itemDoc>() };
                // A missing item list prints an empty document instead of throwing.
                foreach (Libs.noFiscalItem item in result.noFiscalItems ?? new List<Libs.noFiscalItem>())
                {
                    LibKkm.itemDoc line = new LibKkm.itemDoc { text = item.text };
                    // An empty alignment is left null, so RunTask omits it and the driver applies
                    // its own default.
                    if (!string.IsNullOrEmpty(item.alignment))
                        line.alignment = item.alignment;
                    document.items.Add(line);
                }
                if (RunTask(document) != null)
                    Log("Тестовая печать выполнена");
                return;
            }
            // Jobs of any other type are ignored without a log line.
            if (result.type != Libs.Constants.TYPE_OPERATION_CASH && result.type != Libs.Constants.TYPE_OPERATION_BOX)
                return;
            foreach (Libs.receipt receipt in result.receipts ?? new List<Libs.receipt>())
            {
                WebClient web = Web();
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Each receipt is reported busy to the server before it is printed, so it stays
                // marked even if the driver then refuses it. If this POST throws, the remaining
                // receipts of the job are not processed.
                web.UploadString(server.Text, JsonConvert.SerializeObject(new Libs.receiptBusy { ID = receipt.receipt_id }));
                if (result.type == Libs.Constants.TYPE_OPERATION_CASH)
                    PrintCheck(receipt);
                else
                    CashBox(receipt, result.cashSum);
            }
        }

        void PrintCheck(Libs.receipt receipt)
        {
            // Only the buy operation type gives a purchase check; every other operation_type,
            // including zero from a missing field, is printed as a sale. Any non-zero
            // not_should_print_check makes the check electronic.
            LibKkm.FiscalCheck check = new LibKkm.FiscalCheck
            {
                type = receipt.operation_type == Libs.Constants.TYPE_OPERATION_CASH_BUY ? LibKkm.Constants.TYPE_BUY : LibKkm.Constants.TYPE_SALE,
                electronically = receipt.not_should_print_check != 0,
                @operator = new LibKkm.Operator { name = receipt.user_name },
                items = new List<LibKkm.item>(),
                payments = new List<LibKkm.payment>()
            };
            if (!string.IsNullOrEmpty(receipt.email))
                check.clientInfo = new LibKkm.ClientInfo { emailOrPhone = receipt.email };
            // good_type arrives as a string and is compared with the text of the integer
            // constants. A type that is neither service nor job, or a missing one, becomes a
            // commodity. Every item gets an empty tax object.
            foreach (Libs.good good in receipt.goods ?? new List<Libs.good>())
                check.items.Add(new LibKkm.item
                {
                    name = good.good_name,
                    price = good.good_price,
                    quantity = good.good_count,
                    amount = good.good_sum,
                    measurementUnit = good.good_unit,
                    infoDiscountAmount = good.good_discount,
                    tax = new LibKkm.tax(),
                    paymentObject = good.good_type == Libs.Constants.ITEM_TYPE_SERVICE.ToString() ? LibKkm.Constants.PAYMENT_OBJECT_SERVICE
                        : good.good_type == Libs.Constants.ITEM_TYPE_JOB.ToString() ? LibKkm.Constants.PAYMENT_OBJECT_JOB
                        : LibKkm.Constants.PAYMENT_OBJECT_COMMOD
                });
            // A payment type that matches none of the three constants gets a null type, which
            // RunTask drops from the JSON. The sum is still sent.
            foreach (Libs.payment payment in receipt.payments ?? new List<Libs.payment>())
                check.payments.Add(new LibKkm.payment
                {
                    type = payment.payment_type == Libs.Constants.PAYMENT_TYPE_NAL.ToString() ? LibKkm.Constants.PAYMENT_TYPE_CASH
                        : payment.payment_type == Libs.Constants.PAYMENT_TYPE_BEZN.ToString() || payment.payment_type == Libs.Constants.PAYMENT_TYPE_CARD.ToString() ? LibKkm.Constants.PAYMENT_TYPE_BEZN
                        : null,
                    sum = payment.payment_sum
                });
            string answer = RunTask(check);
            if (answer == null)
                return;
            // The answer is parsed only for the document number and total that go into the log.
            LibKkm.ResultCheck result = JsonConvert.DeserializeObject<LibKkm.ResultCheck>(answer);
            Log("Чек напечатан: документ №" + result.fiscalDocumentNumber + ", итог " + result.total);
        }

        void CashBox(Libs.receipt receipt, float cashSum)
        {
            string type;
            // Operation types missing from BoxTypes are skipped silently, even though HandleAnswer
            // has already reported the receipt as busy.
            if (!BoxTypes.TryGetValue(receipt.operation_type, out type))
                return;
            string answer = RunTask(new LibKkm.OpenCloseShift { type = type, cashSum = cashSum });
            if (answer == null)
                return;
            // Only cash in and cash out report the cash now in the drawer. Opening and closing the
            // shift just log the task type.
            if (type == LibKkm.Constants.TYPE_VNES || type == LibKkm.Constants.TYPE_IZ)
                Log("Наличных в кассе: " + JsonConvert.DeserializeObject<LibKkm.ResultCashInOut>(answer).cashSum);
            else
                Log("Выполнено: " + type);
        }
    }
}
