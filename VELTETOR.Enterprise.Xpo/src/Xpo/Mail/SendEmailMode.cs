/*
 * Three email sending modes; Normal is first, so it has value zero.
 */
namespace VELTETOR.Enterprise.Xpo.Mail
{
    public enum SendEmailMode
    {
        Normal,
        NoLogging,
        ImmediateNoLogging,
    }
}
