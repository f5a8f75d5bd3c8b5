using System;
using System.Collections.Generic;
using DevExpress.Persistent.Base.General;
using VELTETOR.Utils.Exceptions;

namespace VELTETOR.Enterprise;

/// <summary>
/// Исключение, сигнализирующее о циклической ссылке при группировке объектов, наследующих <see cref="ITreeNode"/>
/// </summary>
[Serializable]
public class CircularTreeReferenceException : ModelValidationException
{
    /// <summary>
    /// Коллекция вершин дерева, задающих иерархию <br />с повторяющимися объектами
    /// </summary>
    public List<ITreeNode> NodeHierarchy { get; set; }

    /// <summary>
    /// Создает новый экземпляр класса <see cref="CircularTreeReferenceException"/>
    /// </summary>
    /// <param name="message">Сообщение об ошибке.</param>
    public CircularTreeReferenceException(string message)
        : base(ResponsibleActor.User, message) { }

    /// <summary>
    /// Создает новый экземпляр класса <see cref="CircularTreeReferenceException"/>
    /// </summary>
    /// <param name="message">Сообщение об ошибке.</param>
    /// <param name="innerException">Внутреннее исключение.</param>
    public CircularTreeReferenceException(string message, Exception innerException)
        : base(ResponsibleActor.User, message, innerException) { }
}
