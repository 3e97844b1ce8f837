/*
 * Opens the app's SQLite storage database and exposes the PendingSyncItems set. The constructor
 * applies pending migrations once per process, guarded by a static flag and a lock. Migrate calls
 * OnConfiguring, which picks the database file path from the RuntimePlatform passed to the
 * constructor, so the platform must be set before Migrate runs. Both SaveChanges overrides first
 * pass every added or modified entity to a string-length check and then save.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using SelroLix.Shared.Logging;
using LanteTor.Shared.Enums;

namespace LanteTor.Shared.Database
{
    public class StorageInterfaceDBContext : DbContext
    {
        private const string databaseName = "RSDStorage.db";
        private RuntimePlatform _runtimePlatform;
        public DbSet<LanteTor.Shared.Database.Models.Storage.DB_PendingSyncItems> PendingSyncItems { get; set; }

        /// <summary>
        /// This flag is static, so it is shared by every instance: the first context built in the
        /// process migrates the database, and later ones skip that step.
        /// </summary>
        private static bool bInitialised = false;
        private static object _initLock = new object();
        private  ILog _log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.Synchronisation, nameof(StorageInterfaceDBContext));

        public StorageInterfaceDBContext(RuntimePlatform runtimePlatform)
        {
            _runtimePlatform = runtimePlatform;
            // The lock stops two contexts that are constructed at the same time from both running
            // Migrate.
            lock (_initLock)
            {
                if (!bInitialised)
                {
                    // Migrate triggers OnConfiguring, which reads _runtimePlatform, so that field
                    // has to be assigned above first.
                    this.Database.Migrate();
                    bInitialised = true;
                }
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            var dbPath = "";

            switch (_runtimePlatform)
            {
                case RuntimePlatform.iOS:
                    SQLitePCL.Batteries_V2.Init();
                    // On iOS the file goes in the Library folder beside Documents, which is
                    // reached by going up one level from MyDocuments.
                    dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "..", "Library", databaseName);
                    break;
                case RuntimePlatform.Android:
                    dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), databaseName);
                    break;
                case RuntimePlatform.Windows:
                    SQLitePCL.Batteries_V2.Init();
                    try
                    {
                        // On Windows the folder is created if it is missing, and only then is the
                        // file name appended.
                        dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Northwind Apps\\LanteTor");
                        if (!Directory.Exists(dbPath))
                        {
                            Directory.CreateDirectory(dbPath);
                        }
                        dbPath = Path.Combine(dbPath, databaseName);
                    }
                    catch (Exception) //if the local app data folder can't be prepared, fall back to the roaming app data folder
                    {
                        dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), databaseName);
                    }
                    break;
                // UWP also lands here, so a context for UWP throws once it is configured.
                default:
                    throw new NotImplementedException("Platform not supported");
            }

            optionsBuilder.UseSqlite("Filename=" + dbPath);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }


        private void ValidateChangedEntities()
        {
            try
            {
                // Only added or modified entries are checked; deleted and unchanged ones are
                // skipped.
                var changedEntities =
                    this.ChangeTracker.Entries().Where(e => e.State == EntityState.Added ||
                                                            e.State == EntityState.Modified).Select(e => e.Entity).ToList();

                foreach (var entity in changedEntities)
                {
                    EntityStringLengthValidator.ValidateStringLengths(entity);
                }
            }
            catch (Exception ex)
            {
                // Validation failures are logged and then swallowed, so the save that follows
                // still runs.
                _log.AddExceptionLog("ValidateChangedEntities Exception:", ex);
            }
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            ValidateChangedEntities();

            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            ValidateChangedEntities();

            return base.SaveChanges(acceptAllChangesOnSuccess);
        }
    }
}
