/*
 * Base OData controller that gives subclasses one unit of work, created on the first read of
 * UnitOfWork and reused for the controller's lifetime, and the factory for code that needs its own
 * session.
 */
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.Xpo;
using Microsoft.AspNet.OData;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.WebAPI.OData.Controllers;

public abstract class XpoOdataController : ODataController
{       
    private IElrivioUnitOfWork? _unitOfWork;
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;

    protected IElrivioUnitOfWork UnitOfWork
    {
        get
        {
            // Because creation is lazy, a request that never reads UnitOfWork opens no unit of
            // work.
            if (_unitOfWork == null)
            {
                _unitOfWork = _unitOfWorkFactory.CreateUnitOfWork();                
            }
            return _unitOfWork;
        }
    }

    public XpoOdataController(IUnitOfWorkFactory uowFactory)
    {                        
        _unitOfWorkFactory = uowFactory;
    }

    protected IUnitOfWorkFactory GetUnitOfWorkFactory()
    {
        return _unitOfWorkFactory;
    }
}
