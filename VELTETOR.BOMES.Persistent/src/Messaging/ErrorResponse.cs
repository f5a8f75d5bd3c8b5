/*
 * Carries an error message and a numeric code that defaults to 500 unless set.
 */
namespace VELTETOR.BOMES.Persistent.Messaging;

public class ErrorResponse
{
    public string? Message { get; set; }
    public int Code { get; set; } = 500;
}
