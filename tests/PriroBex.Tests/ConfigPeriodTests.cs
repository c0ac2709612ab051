/*
 * Checks ConfigDTO's date rules: whether today falls in the new-student period and the kalas
 * period, and whether the kalas programme PDF must be downloaded, given the time of the copy on
 * the device.
 */
using System;
using AlbeNor.Model.API;
using AlbeNor.Model.API.Kalas;
using AlbeNor.Model.API.NewStudent;
using PriroBex.Core.Util;
using Xunit;

namespace PriroBex.Tests
{
    public class ConfigPeriodTests
    {
        /// <summary>"+n"/"-n" is today plus n days as yyyy-MM-dd; anything else is taken as written.</summary>
        static string Day(string day)
        {
            // int.Parse accepts the sign, so "+5" gives today plus five days and "-5" today minus
            // five.
            return day != null && (day[0] == '+' || day[0] == '-') ? DateTime.Today.AddDays(int.Parse(day)).ToString("yyyy-MM-dd") : day;
        }

        [Theory]
        [InlineData("+0", "+0", true)]
        [InlineData("-5", "+0", true)]
        [InlineData("+0", "+5", true)]
        [InlineData("+1", "+5", false)]
        [InlineData("-5", "-1", false)]
        [InlineData("-5", "31/12/2099", false)]
        public void BothPeriodsIncludeTheirFirstAndLastDayAndNothingElse(string start, string end, bool expected)
        {
            // Both periods get the same dates, so one row checks both rules.
            var config = new ConfigDTO
            {
                NewStudentPeriod = new NewStudentPeriodDTO { NewStudentStartDate = Day(start), NewStudentEndDate = Day(end) },
                KalasPeriod = new KalasPeriodDTO { KalasStartDate = Day(start), KalasEndDate = Day(end) }
            };

            Assert.Equal(expected, config.IsNewStudentPeriod());
            Assert.Equal(expected, config.IsKalasPeriod());
        }

        [Fact]
        public void AConfigWithoutPeriodsIsInNeither()
        {
            // Config objects with no period at all must give false, not throw.
            Assert.False(new ConfigDTO().IsNewStudentPeriod());
            Assert.False(new ConfigDTO().IsKalasPeriod());
        }

        [Theory]
        [InlineData("2026-08-10T08:00:00+02:00", null, true)]
        [InlineData(null, null, true)]
        [InlineData("2026-08-10T08:00:00+02:00", -1, true)]
        [InlineData("2026-08-10T06:00:00Z", -1, true)]
        [InlineData("2026-08-10T08:00:00+02:00", 0, false)]
        [InlineData("2026-08-10T08:00:00+02:00", 1, false)]
        [InlineData(null, -1, false)]
        [InlineData("2026-08-10", -1, false)]
        public void TheProgrammeIsDownloadedWhenTheDeviceHasNoneOrTheConfigNamesANewerOne(string configLastModified, int? deviceMinutesFromConfig, bool expected)
        {
            var config = new ConfigDTO { KalasConfig = new KalasConfigDTO { PdfProgramLastModifiedDate = configLastModified } };
            // The device copy's time is the config's instant (08:00+02:00, that is 06:00 UTC) in
            // local time, shifted by the given minutes; -1 makes the device copy older, and null
            // means there is no copy.
            var onDevice = deviceMinutesFromConfig.HasValue
                ? new DateTimeOffset(2026, 8, 10, 6, 0, 0, TimeSpan.Zero).LocalDateTime.AddMinutes(deviceMinutesFromConfig.Value)
                : (DateTime?)null;

            // With a date-only config value, a copy from one minute before 06:00 UTC is still not
            // downloaded, and with no config date only a missing copy leads to a download.
            Assert.Equal(expected, config.ShouldDownloadKalasProgram(onDevice));
        }
    }
}
