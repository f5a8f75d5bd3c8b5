// Stands in for DevExpress.ExpressApp.Design.IDesignTimeApplicationFactory (makes the application that design-time
// and console tools work with), written from this project's callers (027 XafApplicationBuilder).
namespace DevExpress.ExpressApp.Design
{
    public interface IDesignTimeApplicationFactory
    {
        XafApplication Create();
    }
}
