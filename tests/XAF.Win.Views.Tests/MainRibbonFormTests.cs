/*
 * Tests that the main ribbon form's wait form survives two text updates at once. A worker task
 * calls UpdateWaitForm while the main window's thread calls it too. A timer interrupts the main
 * thread after five seconds, failing a call that is still waiting. DoEvents pumps messages until
 * the worker ends, before the wait form is hidden.
 */
using System.Windows.Forms;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void The_wait_form_takes_a_new_text_from_the_main_window_while_a_worker_thread_updates_it_too()
    {
        RecreateDatabase();
        RunAsAdmin(app =>
        {
            var main = (MainRibbonForm)app.MainWindow!.Template;
            main.ShowWaitForm();
            // a worker's update waits for this (the main window's) thread, which changes the text itself meanwhile
            var worker = Task.Run(() => main.UpdateWaitForm("Worker", null));
            Thread.Sleep(500);
            var mainThread = Thread.CurrentThread;
            using (new System.Threading.Timer(_ => mainThread.Interrupt(), null, 5000, Timeout.Infinite))
                main.UpdateWaitForm("Main window", null);
            while (!worker.IsCompleted) Application.DoEvents();
            main.HideWaitForm();
            worker.Wait();
        });
    }
}
