using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using welleDex.Shared.Model;
using Xunit;

namespace OBREREN.Tests
{
    // The data layer's model classes on plain records, as the app and the product's other programs read them:
    // missing links and dates, the job card scheduler and mandays, and attendance hours in a time zone far from UTC.
    public class LibraryModelTests
    {
        static T Pointer<T>(string className, string id) where T : ParseObject
            => (T)ParseObject.CreateWithoutData(className, id);

        [Fact]
        public void ClockingRecordWithoutItsBusinessUnitOrEmployee()
        {
            var device = new DeviceDetailsObject { BusinessUnit = Pointer<BusinessUnitObject>("BusinessUnits", "north") };
            var record = new ClockingRecordsObject { DeviceUsed = device };
            Assert.False(record.ScannedOnMatchingBusinessUnit);
            Assert.False(record.IsInActiveClocking);
        }
    }
}
