using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    /// <summary>
    /// Universal database: the trackers and the signal history of each. A SQLite file made from
    /// Universal.sql stands in for the SQL Server database.
    /// </summary>
    public class UniversalDataContext : DbContext
    {
        #region Constructors (1)

        public UniversalDataContext(string connection)
            : base(new DbContextOptionsBuilder().UseLazyLoadingProxies().UseSqlite(connection ?? throw new ArgumentNullException("connection")).Options)
        {
        }

        #endregion Constructors

        #region Properties (3)

        public DbSet<Source> Sources { get; set; }
        public DbSet<ViewSignalPeriod> ViewSignalPeriods { get; set; }

        /// <summary>
        /// Timeout of every command, in seconds.
        /// </summary>
        public int CommandTimeout
        {
            get { return Database.GetCommandTimeout() ?? 0; }
            set { Database.SetCommandTimeout(value); }
        }

        #endregion Properties

        #region Methods (1)

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            foreach (IMutableEntityType theType in modelBuilder.Model.GetEntityTypes())
                theType.SetTableName(theType.ClrType.Name);
        }

        #endregion Methods
    }

    public class Source
    {
        [Key]
        public int Source_ID { get; set; }
        public int Source_SerialNumber { get; set; }
    }

    /// <summary>
    /// One signal record of a source, as the view gives it.
    /// </summary>
    [Keyless]
    public class ViewSignalPeriod
    {
        public int SourceID { get; set; }
        public DateTime PositionTime { get; set; }
        public DateTime? EventTime { get; set; }
        public int BeforeSignal { get; set; }
        public int CurrentSignal { get; set; }
        public int AfterSignal { get; set; }
        public int SnapShot_ID { get; set; }
        public string SnapShot_GUID { get; set; }
        public int Speed { get; set; }
        public decimal X { get; set; }
        public decimal Y { get; set; }
    }
}
