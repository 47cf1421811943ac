/*
 * Runs Poll against a throwaway HTTP server on the loopback address that serves one fixed job for
 * GET and records each POST body. The tests check which receipts are marked busy, what gets
 * printed or logged, and that a job that is not OK does nothing while an unreadable answer is only
 * logged.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WindowsFormsApp1;
using Xunit;

public class PollTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so this list starts empty every time.
    /// </summary>
    List<string> posted = new List<string>();

    // Serves the answer to each GET on 127.0.0.1, records each POST and polls once through the form.
    void Poll(Form1 form, string answer)
    {
        // Binding to port 0 makes the system pick a free port. The probe is stopped so that
        // HttpListener can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add(url);
            listener.Start();
            // The loop never returns on its own. Once the using block disposes the listener,
            // GetContext throws and the background task ends.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    bool post = context.Request.HttpMethod == "POST";
                    if (post)
                        posted.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                    // Answers are written with single quotes to avoid escaping, and swapped to
                    // double quotes here. Every POST gets an empty JSON object.
                    byte[] bytes = Encoding.UTF8.GetBytes(post ? "{}" : answer.Replace('\'', '"'));
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            form.server.Text = url;
            form.Poll();
        }
    }

    [Fact]
    public void Cash_receipts_are_marked_busy_and_printed_and_a_refused_one_is_skipped()
    {
        using (Form1 form = MainWindowTests.Connected())
        {
            // The shift is opened first because the driver refuses cash movements while no shift
            // is open.
            form.RunTask(new LibKkm.OpenCloseShift { type = LibKkm.Constants.TYPE_OPEN });
            Poll(form, "{'result':{'state':'OK','type':1,'receipts':[{'receipt_id':6,'goods':[{'good_sum':10}]}," +
                "{'receipt_id':7,'operation_type':1,'goods':[{'good_name':'Фильтр','good_count':2,'good_sum':200,'good_type':'1'}," +
                "{'good_name':'Замена','good_count':1,'good_sum':150,'good_type':'2'}]," +
                "'payments':[{'payment_type':'1','payment_sum':300},{'payment_type':'3','payment_sum':50}]}]}}");
            // Receipt 6 is posted busy even though the driver refuses it: its single item totals
            // 10 and it has no payments.
            Assert.Equal(new[] { "{\"ID\":6}", "{\"ID\":7}" }, posted);
            Assert.Contains("Оплата меньше итога чека", (string)form.log.Items[form.log.Items.Count - 2]);
            // Receipt 7 totals 200 + 150 = 350, and its payments 300 + 50 cover it exactly.
            Assert.Contains("итог 350", MainWindowTests.LastLog(form));
            Assert.Contains("\"paymentObject\":\"service\"", File.ReadAllText("kkt-print.txt"));
            form.PrintXReport();
            // Only the 300 payment reaches the drawer, so the X-report's answer shows a cashSum of
            // 300.
            Assert.Contains("\"cashSum\":300", MainWindowTests.LastLog(form));
        }
    }

    [Fact]
    public void Box_opens_the_shift_then_cash_in_adds_to_the_drawer()
    {
        using (Form1 form = MainWindowTests.Connected())
        {
            // The job-level cashSum of 500 goes with both receipts. The first receipt opens the
            // shift, which the second, a cash-in, needs.
            Poll(form, "{'result':{'state':'OK','type':2,'cashSum':500,'receipts':[{'receipt_id':1,'operation_type':1},{'receipt_id':2,'operation_type':3}]}}");
            Assert.Equal(new[] { "{\"ID\":1}", "{\"ID\":2}" }, posted);
            Assert.Contains("Наличных в кассе: 500", MainWindowTests.LastLog(form));
        }
    }

    [Fact]
    public void Test_print_prints_the_non_fiscal_items()
    {
        using (Form1 form = MainWindowTests.Connected())
        {
            Poll(form, "{'result':{'state':'OK','type':3,'noFiscalItems':[{'text':'Проверка печати'}]}}");
            Assert.Contains("Тестовая печать выполнена", MainWindowTests.LastLog(form));
            Assert.Contains("Проверка печати", File.ReadAllText("kkt-print.txt"));
        }
    }

    [Fact]
    public void An_answer_that_is_not_OK_does_nothing_and_a_bad_one_is_logged()
    {
        using (Form1 form = MainWindowTests.Connected())
        {
            int logged = form.log.Items.Count;
            // The job fails IsSuccess, so nothing is posted and not even an error is logged.
            Poll(form, "{'result':{'state':'EMPTY','type':2,'receipts':[{'receipt_id':1,'operation_type':1}]}}");
            Assert.Empty(posted);
            Assert.Equal(logged, form.log.Items.Count);
            // An empty object makes handling throw, and Poll logs that as a polling error.
            Poll(form, "{}");
            Assert.Contains("Ошибка опроса сервера", MainWindowTests.LastLog(form));
        }
    }
}
