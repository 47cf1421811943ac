/*
 * Drives the window directly: it checks that both drivers start and show their versions, that
 * Connect fails without an IP address for the network port and succeeds with one, and that an
 * X-report is refused before connecting and printed after.
 */
using WindowsFormsApp1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainWindowTests
{
    /// <summary>
    /// Throws if nothing has been logged yet.
    /// </summary>
    internal static string LastLog(Form1 form)
    {
        return (string)form.log.Items[form.log.Items.Count - 1];
    }

    internal static Form1 Connected()
    {
        Form1 form = new Form1();
        // The port entry at index 2 needs an IP address to open, as the Connect test shows, so an
        // address is set before Connect.
        form.portType.SelectedIndex = 2;
        form.ipAddress.Text = "127.0.0.1";
        form.Connect();
        return form;
    }

    [Fact]
    public void Start_initializes_both_drivers_and_shows_their_versions()
    {
        using (Form1 form = new Form1())
        {
            Assert.NotNull(form.atol.Fptr());
            Assert.NotNull(form.shtrih.Fptr());
            Assert.Contains(form.atol.version, form.versions.Text);
            Assert.Contains(form.shtrih.version, form.versions.Text);
        }
    }

    [Fact]
    public void Connect_hands_the_chosen_settings_to_the_driver()
    {
        using (Form1 form = new Form1())
        {
            form.portType.SelectedIndex = 2;
            form.Connect();
            // Without an IP address open() fails, and the logged driver error names the missing
            // address.
            Assert.False(form.connected);
            Assert.Contains("Не задан IP-адрес", LastLog(form));

            form.ipAddress.Text = "127.0.0.1";
            form.Connect();
            Assert.True(form.connected);
            Assert.Contains("ККТ подключена", LastLog(form));
        }
    }

    [Fact]
    public void XReport_is_refused_before_connecting_and_printed_after()
    {
        using (Form1 form = new Form1())
        {
            form.PrintXReport();
            Assert.Contains("Соединение с ККТ не установлено", LastLog(form));
        }
        using (Form1 form = Connected())
        {
            form.PrintXReport();
            Assert.Contains("X-отчет напечатан", LastLog(form));
        }
    }
}
