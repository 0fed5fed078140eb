// Stand-in for Abp.EntityFramework (not served): hands repositories the DbContext of the current EF6 unit of work.
using System.Data.Entity;
using Abp.Domain.Uow;
using Abp.EntityFramework.Uow;

namespace Abp.EntityFramework
{
    public interface IDbContextProvider<out TDbContext>
        where TDbContext : DbContext
    {
        TDbContext GetDbContext();
    }

    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext>
        where TDbContext : DbContext
    {
        private readonly ICurrentUnitOfWorkProvider _currentUnitOfWorkProvider;

        public UnitOfWorkDbContextProvider(ICurrentUnitOfWorkProvider currentUnitOfWorkProvider)
        {
            _currentUnitOfWorkProvider = currentUnitOfWorkProvider;
        }

        public TDbContext GetDbContext()
        {
            var unitOfWork = _currentUnitOfWorkProvider.Current as EfUnitOfWork;
            if (unitOfWork == null)
            {
                throw new AbpException("A DbContext can only be created inside an EF unit of work!");
            }
            return unitOfWork.GetOrCreateDbContext<TDbContext>();
        }
    }
}
