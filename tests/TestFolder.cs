using System;
using System.IO;
using Example;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

// The tests change the current directory and the environment, which the whole process shares.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs each test in a new current directory whose appsettings.json names a SQLite file and
    /// two tenants, as the example's does.
    /// </summary>
    public abstract class TestFolder : IDisposable
    {
        private readonly string _previous = Directory.GetCurrentDirectory();
        private readonly string _folder = Directory.CreateTempSubdirectory("backend-").FullName;

        protected TestFolder()
        {
            Directory.SetCurrentDirectory(_folder);
            File.WriteAllText("appsettings.json",
                "{\"ConnectionStrings\":{\"DefaultConnection\":\"Data Source=test.db\"},\"Tenants\":[\"north\",\"south\"]}");
        }

        protected static ShopContext Open()
        {
            return new ShopContext(new DbContextOptions<ShopContext>());
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.SetCurrentDirectory(_previous);
            Directory.Delete(_folder, true);
        }
    }
}
