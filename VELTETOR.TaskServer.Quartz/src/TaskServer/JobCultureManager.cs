/*
 * Lazily creates one shared object that switches the current thread's culture and UI culture
 * between the culture captured at creation and a job culture set by Initialize. Both switch
 * methods do nothing until Initialize has succeeded.
 */
using System.Globalization;

namespace VELTETOR.TaskServer;

public class JobCultureManager
{
    private static JobCultureManager? instance;
    public static JobCultureManager Instance
    {
        get
        {
            if (instance is null)
            {
                instance = new JobCultureManager();
            }

            return instance;
        }
    }

    private bool IsManagerInitialized { get; set; }
    private CultureInfo InitialCulture { get; }
    private CultureInfo JobExecutingCulture { get; set; }

    private JobCultureManager()
    {
        // Captured from whichever thread first reads Instance; later switches on any thread
        // restore this same culture.
        InitialCulture = Thread.CurrentThread.CurrentCulture;
        JobExecutingCulture = InitialCulture;
    }

    public void Initialize(CultureInfo jobExecutingCulture)
    {
        if(jobExecutingCulture is null)
        {
            // A null argument also clears an earlier successful Initialize, so both switch methods
            // become no-ops again.
            IsManagerInitialized = false;
            throw new ArgumentNullException(nameof(jobExecutingCulture));
        }

        JobExecutingCulture = jobExecutingCulture;

        IsManagerInitialized = true;
    }

    public void SwitchToInitialCulture()
    {
        // Compares cultures by Name, so a different object with the same name is left in place.
        if (IsManagerInitialized && Thread.CurrentThread.CurrentCulture.Name != InitialCulture.Name)
        {
            Thread.CurrentThread.CurrentCulture = InitialCulture;
            Thread.CurrentThread.CurrentUICulture = InitialCulture;            
        }
    }

    public void SwitchToJobExecutingCulture()
    {
        if(IsManagerInitialized && Thread.CurrentThread.CurrentCulture.Name != JobExecutingCulture.Name)
        {
            Thread.CurrentThread.CurrentCulture = JobExecutingCulture;
            Thread.CurrentThread.CurrentUICulture = JobExecutingCulture;            
        }
    }

}
