/*
 * Starts the forms application unless another process with the same name is running, in which case
 * it only shows a message.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
namespace WindowsFormsApp1
{
    static class Program
    {

        /// <summary> 
        /// Главная точка входа для приложения.
        /// </summary>
        /// 
        [STAThread]

        static void Main()
        {
            string currProc = Process.GetCurrentProcess().ProcessName;

            // The count includes this process, so a value above one means another process with
            // this name exists.
            if (Process.GetProcessesByName(currProc).Length > 1)
            {
                MessageBox.Show("Программа уже запущена!");
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
            }

        }
    }
}
