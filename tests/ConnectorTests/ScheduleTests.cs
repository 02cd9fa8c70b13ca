/*
 * Checks that rows of adaptor_schedule_export become Quartz jobs in the host, and when and whether
 * each one is scheduled. The helpers make sure connector type 100 exists, add an adaptor routed to
 * the inventory mapping, and insert enabled schedules for that mapping. scheduledTrigger then
 * finds a schedule's trigger by a key built from the schedule and adaptor ids. Rows must be
 * inserted before TestHost.Start, because schedules are only read when the host starts or reloads.
 * The first test waits for a real run. The second only inspects the triggers the host built.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Threading;
using ConnectorLibrary;
using Quartz;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// Scheduled data exports: a row of adaptor_schedule_export makes Quartz run AdaptorDataExporter for the adaptor at
    /// its time; then the rules that decide when (and whether) a schedule runs.
    /// </summary>
    public class ScheduleTests
    {
        /// <summary>
        /// Both tests call addTestAdaptor, so the type row is inserted only by whichever test runs
        /// first.
        /// </summary>
        private const int TEST_ADAPTOR_TYPE_ID = 100;
        /// <summary>
        /// NextStartDate and NextStartTime are compared as text, so these formats must match how
        /// the host writes those columns back.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd";
        private const string TIME_FORMAT = "HH:mm:ss";

        /// <summary>
        /// Adds an adaptor of the test DLL's TestAdaptor (registered as connector type 100, as the host tests do) with
        /// its product export routed to itself; returns its ConnectorAdaptor_id.
        /// </summary>
        private static int addTestAdaptor(string key)
        {
            // This guard stops a second insert of the same ConnectorType_id when tests share one
            // database.
            if (TestHost.Query("SELECT * FROM connector_type WHERE ConnectorType_id = @id", ("@id", TEST_ADAPTOR_TYPE_ID)).Rows.Count == 0)
            {
                TestHost.Execute("INSERT INTO connector_type (ConnectorType_id, ClassName, DLLName) VALUES (@id, 'ConnectorTests.TestAdaptor', 'ConnectorTests.dll')", ("@id", TEST_ADAPTOR_TYPE_ID));
            }
            // Keys must differ between tests, because AddAdaptor reads the new id back by
            // ConnectorKey.
            int adaptorID = TestHost.AddAdaptor(TEST_ADAPTOR_TYPE_ID, key);
            // INSERT … SELECT takes the inventory mapping's id by name; with no such mapping, no
            // route row is added and nothing fails.
            TestHost.Execute("INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod) SELECT @adaptorID, DataMapping_id, @method FROM data_mapping WHERE DataMappingName = 'inventory'",
                ("@adaptorID", adaptorID), ("@method", AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING));
            return adaptorID;
        }

        /// <summary>
        /// Adds an enabled product export schedule for the adaptor; returns its AdaptorScheduleExport_id.
        /// </summary>
        private static int addSchedule(int adaptorID, string date, string time, string period, string resetWhenDateMisses, int ecommerceSystemID, int dataSetID)
        {
            // Every schedule gets interval 1 of its period, 'COMPLETE' transfer mode and the
            // inventory mapping as export type.
            TestHost.Execute("INSERT INTO adaptor_schedule_export (ConnectorAdaptor_id, ExportType_id, Enabled, NextStartDate, NextStartTime, SchedulePeriod, SchedulePeriodInterval, ResetWhenDateMisses, DataTransferMode, EcommerceSystem_id, ConnectorESDDataSetID)" +
                " SELECT @adaptorID, DataMapping_id, 'Y', @date, @time, @period, 1, @reset, 'COMPLETE', @system, @dataSet FROM data_mapping WHERE DataMappingName = 'inventory'",
                ("@adaptorID", adaptorID), ("@date", date), ("@time", time), ("@period", period), ("@reset", resetWhenDateMisses), ("@system", ecommerceSystemID), ("@dataSet", dataSetID));
            // The highest id is read back as the id of the row just inserted.
            return Convert.ToInt32(TestHost.Query("SELECT MAX(AdaptorScheduleExport_id) FROM adaptor_schedule_export").Rows[0][0]);
        }

        private static ITrigger scheduledTrigger(int scheduleID, int adaptorID)
        {
            // .Result blocks on Quartz's asynchronous lookup, and Quartz gives null when no
            // trigger has this key, which the rule checks below depend on.
            return ConnectorHostConfig.connectorScheduler.GetTrigger(new TriggerKey("dataExportTrigger" + scheduleID, "adaptorGroup" + adaptorID)).Result;
        }

        [Fact]
        public void ScheduledExportRunsAtItsTimeFillsTheDataSetAndMovesItsNextStart()
        {
            int dataSetID = LibraryTests.NewDataSet("scheduled", out string dataSetFile);
            int adaptorID = addTestAdaptor("schedule-data-set");
            // Eight seconds leaves time for the host to start and register the trigger before the
            // run time passes.
            DateTime start = DateTime.Now.AddSeconds(8);
            int scheduleID = addSchedule(adaptorID, start.ToString(DATE_FORMAT), start.ToString(TIME_FORMAT), "DAY", "Y", EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, dataSetID);

            TestHost.Start();

            DataTable log = null;
            Stopwatch waited = Stopwatch.StartNew();
            // This polls every 250 ms for at most 20 s; if no log row appears by then,
            // Assert.Single fails.
            while (waited.Elapsed < TimeSpan.FromSeconds(20) && (log == null || log.Rows.Count == 0))
            {
                Thread.Sleep(250);
                log = TestHost.Query("SELECT Status, RunDateTime FROM adaptor_schedule_export_log WHERE AdaptorScheduleExport_id = @id", ("@id", scheduleID));
            }
            Assert.Single(log.Rows);
            Assert.Equal("SUCCESS", log.Rows[0]["Status"]);
            // The stored time drops fractions (start 10:00:08.700 is stored as 10:00:08), so a run
            // logged slightly before start still counts.
            Assert.True(DateTime.Parse((string)log.Rows[0]["RunDateTime"]) >= start.AddSeconds(-1));
            dbResult products = LocalDatabaseConnector.executeQuery("SELECT productCode, isActive FROM product", dataSetFile);
            // TestAdaptor.getProducts names its one product "PROD-" plus the adaptor key.
            Assert.Equal(new object[] { "PROD-schedule-data-set", "Y" }, products.resultSet.Rows[0].ItemArray);
            DataRow schedule = TestHost.Query("SELECT NextStartDate, NextStartTime FROM adaptor_schedule_export WHERE AdaptorScheduleExport_id = @id", ("@id", scheduleID)).Rows[0];
            // After a DAY run the next start is one day later at the same time.
            Assert.Equal(start.AddDays(1).ToString(DATE_FORMAT), schedule["NextStartDate"]);
            Assert.Equal(start.ToString(TIME_FORMAT), schedule["NextStartTime"]);
        }

        [Fact]
        public void MissedSchedulesMoveToTheirNextPeriodOrAreLeftOutAsAreUnknownPeriodsAndDates()
        {
            int adaptorID = addTestAdaptor("schedule-rules");
            // Example: now is day D 12:00, so missed is D−2 11:00; D−1 11:00 and D 11:00 have also
            // passed.
            DateTime missed = DateTime.Now.AddDays(-2).AddHours(-1);
            int movedDay = addSchedule(adaptorID, missed.ToString(DATE_FORMAT), missed.ToString(TIME_FORMAT), "DAY", "Y", EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, 0);
            int movedMinute = addSchedule(adaptorID, missed.ToString(DATE_FORMAT), missed.ToString(TIME_FORMAT), "MINUTE", "Y", EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, 0);
            int notReset = addSchedule(adaptorID, missed.ToString(DATE_FORMAT), missed.ToString(TIME_FORMAT), "DAY", "N", EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, 0);
            int weekly = addSchedule(adaptorID, DateTime.Now.AddDays(1).ToString(DATE_FORMAT), "10:00:00", "WEEK", "Y", EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, 0);
            int badDate = addSchedule(adaptorID, DateTime.Now.AddDays(1).ToString("dd/MM/yyyy"), "10:00:00", "DAY", "Y", EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, 0);

            DateTime reloaded = DateTime.Now;
            TestHost.Start();
            // The schedules leave the scheduler when they are disabled and the schedules reloaded.
            TestHost.Execute("UPDATE adaptor_schedule_export SET Enabled = 'N' WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID));

            DateTime nextDay = scheduledTrigger(movedDay, adaptorID).StartTimeUtc.LocalDateTime;
            // A DAY schedule with reset 'Y' steps past now to the first future slot: in the
            // example, D+1 11:00, which is missed plus three days.
            Assert.Equal(missed.AddDays(3).ToString(DATE_FORMAT + " " + TIME_FORMAT), nextDay.ToString(DATE_FORMAT + " " + TIME_FORMAT));
            DateTime nextMinute = scheduledTrigger(movedMinute, adaptorID).StartTimeUtc.LocalDateTime;
            // A MINUTE schedule moves to a coming minute and keeps its seconds.
            Assert.InRange(nextMinute, reloaded, reloaded.AddMinutes(2));
            Assert.Equal(missed.Second, nextMinute.Second);
            // With reset 'N' a missed schedule gets no trigger; the WEEK schedule and the
            // dd/MM/yyyy date get none either.
            Assert.Null(scheduledTrigger(notReset, adaptorID));
            Assert.Null(scheduledTrigger(weekly, adaptorID));
            Assert.Null(scheduledTrigger(badDate, adaptorID));
            // Disabling alone leaves triggers in place; only the reload removes them.
            Assert.True(ConnectorHostConfig.reloadScheduleDataExports());
            Assert.Null(scheduledTrigger(movedMinute, adaptorID));
        }
    }
}
