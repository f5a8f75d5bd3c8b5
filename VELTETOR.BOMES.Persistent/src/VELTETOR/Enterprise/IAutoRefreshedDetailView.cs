namespace VELTETOR.Enterprise {
    /// <summary>
    /// Marks a business object whose detail view the UI refreshes on its own.
    /// </summary>
    public interface IAutoRefreshedDetailView {
    }
}
