namespace VELTETOR.Enterprise.BusinessModelling.Documentation
{
    public interface IDocumentationRecipient
    {
        /// <summary>
        /// Jméno, pro snadnější dohledání příjemce v UI
        /// </summary>
        string RecipientName { get; }

        /// <summary>
        /// Indikátor, zda je povoleno získávat informace o nové verzi dokumentace
        /// </summary>
        bool IsDocumentationAutoUpdateEnabled { get; set; }
    }
}
