using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using GartaRix.TrainingCamp;
using Xunit;

namespace GartaRix.Tests
{
    [Collection("Host")]
    public class SlipProbe
    {
        private readonly HostFixture _host;
        public SlipProbe(HostFixture host) { _host = host; }

        [Fact]
        public async Task Probe_B9()
        {
            var camp = await Drill.CreateAsync(_host, 2, false);
            using (var uow = _host.Resolve<IUnitOfWorkManager>().Begin())
            {
                var c = await _host.Resolve<IRepository<CampInfo, string>>().FirstOrDefaultAsync(a => a.Id == camp.CampNo);
                var gs = await _host.Resolve<IRepository<CampGroupInfo, string>>().GetAll().Where(a => a.CampNo == camp.CampNo).ToListAsync();
                Assert.Equal(new[] { "P001", "P001" }, gs.Select(x => x.CampInfo?.PackageNo).ToArray());
                await uow.CompleteAsync();
            }
        }
    }
}
