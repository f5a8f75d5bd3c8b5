/*
 * Collects distinct error messages in a HashSet, so adding a message already present leaves Count
 * unchanged and Add returns false. Enumeration order is not guaranteed.
 */
using System.Collections.Generic;

namespace VELTETOR.Utils.Validation;

public class ValidationErrors : IEnumerable<string>
{
    private readonly HashSet<string> _errors = new();

    public int Count
    {
        get
        {
            return _errors.Count;
        }
    }

    public bool Add(string errorMessage)
    {
        return _errors.Add(errorMessage);
    }

    public bool Remove(string errorMessage)
    {
        return _errors.Remove(errorMessage);
    }

    public IEnumerator<string> GetEnumerator()
    {
        return _errors.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _errors.GetEnumerator();
    }
}
