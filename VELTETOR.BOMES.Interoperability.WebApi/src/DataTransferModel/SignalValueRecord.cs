/*
 * One reading: a float value, an offset-aware timestamp and the code of the signal it belongs to.
 */
using DevExpress.Xpo;
using System;

namespace VELTETOR.BOMES.Interoperability.WebApi.DataTransferModel;

public class SignalValueRecord
{
    public float Value { get; set; }
    public DateTimeOffset Timestamp { get; set; }
    public string SignalCode { get; set; }
}
