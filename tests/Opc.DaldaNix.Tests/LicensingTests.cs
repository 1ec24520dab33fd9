/*
 * Checks the licensing of the library, client and server products in three cases. In the first,
 * each product is in a running evaluation. In the second, a set key is refused. In the third, an
 * evaluation that began 31 days ago stops a client from connecting. The third test plants
 * first-use files in a temporary data folder and points XDG_DATA_HOME at it. It then runs the
 * client in a new application domain and reads back only the exception's type name. In a finally
 * block it restores the variable and deletes the folder.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Xunit;

namespace Opc.DaldaNix.Tests
{
    /// <summary>
    /// Licence state is process-wide, so these tests run alone, after the others.
    /// </summary>
    [CollectionDefinition(nameof(LicensingCollection), DisableParallelization = true)]
    public class LicensingCollection
    {
    }

    [Collection(nameof(LicensingCollection))]
    public class LicensingTests
    {
        [Fact]
        public void EachProductRunsInItsEvaluationWithDaysLeft()
        {
            // The root, client and server licensers must each be in evaluation and not expired.
            // Each expiry must lie after today and no more than 30 days ahead.
            foreach (ILicenseInfo info in new[] { Licenser.LicenseInfo, Client.Licenser.LicenseInfo, Server.Licenser.LicenseInfo })
            {
                Assert.True(info.IsEvaluation);
                Assert.False(info.IsExpired);
                Assert.True(info.ExpiryDate > DateTime.Today);
                Assert.True(info.ExpiryDate <= DateTime.Today.AddDays(30));
            }

            // Running an evaluation is not being licensed, so ThrowIfUnlicensed must throw for
            // each product even though none has expired.
            Assert.Throws<LicenseException>(() => Licenser.ThrowIfUnlicensed());
            Assert.Throws<LicenseException>(() => Client.Licenser.ThrowIfUnlicensed());
            Assert.Throws<LicenseException>(() => Server.Licenser.ThrowIfUnlicensed());
        }

        [Fact]
        public void ASetKeyIsRefused()
        {
            // Any set key takes the root licenser out of evaluation. This key is expected to count
            // as expired, so ThrowIfExpired throws and a client connect fails with
            // LicenseException too.
            Licenser.LicenseKey = "ABCD-EFGH-IJKL-MNOP";
            try
            {
                Assert.False(Licenser.LicenseInfo.IsEvaluation);
                Assert.Throws<LicenseException>(() => Licenser.ThrowIfExpired());
                Assert.Throws<LicenseException>(() => new Client.OpcClient("opc.tcp://localhost:4840/").Connect());
            }
            finally
            {
                // The licence is process-wide, so clearing the key in finally puts later tests
                // back into evaluation even when an assertion above fails.
                Licenser.LicenseKey = null;
            }
        }

        [Fact]
        public void AnEvaluationPastItsEndStopsTheClient()
        {
            // A fresh application domain reads the first use recorded under another data folder,
            // where the evaluation began 31 days ago.
            string folder = Path.Combine(Path.GetTempPath(), "opc-daldanix-expired-" + Guid.NewGuid().ToString("N"));
            // The files sit in an Opc.DaldaNix subfolder, one per product name. Each holds a UTC
            // time 31 days back in round-trip ("o") form, one day past the 30-day window checked
            // in the first test.
            Directory.CreateDirectory(Path.Combine(folder, "Opc.DaldaNix"));
            foreach (string product in new[] { "8D9BEBCA-5272-46CF-9D13-7D7F2B8A66C9", "OPC-DALDANIX" })
            {
                File.WriteAllText(
                    Path.Combine(folder, "Opc.DaldaNix", product + ".firstuse"),
                    DateTime.UtcNow.AddDays(-31).ToString("o", CultureInfo.InvariantCulture));
            }

            // The previous value is kept so that finally can restore it. Setting null there
            // removes the variable if it had not been set before.
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            // The new domain copies the current setup information so it can load the same test and
            // library assemblies.
            AppDomain domain = AppDomain.CreateDomain("expired", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // CreateClient catches its own exception, so only a string crosses back through
                // domain data. If Connect succeeded, GetData would give null and the assertion
                // would fail.
                domain.DoCallBack(CreateClient);
                Assert.Equal(typeof(LicenseException).FullName, domain.GetData("error"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Runs inside the other domain. It stores the full type name of any exception from
        /// building or connecting the client under the key "error".
        /// </summary>
        private static void CreateClient()
        {
            try
            {
                new Client.OpcClient("opc.tcp://localhost:4840/").Connect();
            }
            catch (Exception ex)
            {
                AppDomain.CurrentDomain.SetData("error", ex.GetType().FullName);
            }
        }
    }
}
