/*
 * Checks the data layer against a new SQLite database for each test. The constructor makes a
 * uniquely named folder under the temp path, points Application.persistentDataPath at it and opens
 * MTDSQLiteDatabaseService; Dispose closes the service and deletes the folder with all its
 * contents. xUnit builds a new instance of the class for each test and disposes it afterwards, so
 * no test sees another test's rows. One test creates two UserBonus rows through the DAO and checks
 * the ids written back. The other compares InitialConfigDao's first row with the same row read
 * over a separate SQLite connection.
 */
using System;
using System.IO;
using System.Linq;
using Melsatra.Data;
using Microsoft.Data.Sqlite;
using UnityEngine;
using VELTEVEX.Models;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// The data layer through the existing DAOs, each test on a new database that
    /// MTDSQLiteDatabaseService creates from the game's script in a temporary folder.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits without hyphens, so each instance gets
        /// its own folder name.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "veltevex-data-" + Guid.NewGuid().ToString("N"));
        private readonly MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();

        public DataLayerTests()
        {
            Directory.CreateDirectory(_folder);
            Application.persistentDataPath = _folder;
            _database.Open();
        }

        public void Dispose()
        {
            // Close comes before the delete because an open connection can keep the database file
            // locked and make the recursive delete fail.
            _database.Close();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CreatedRowGetsItsId()
        {
            UserBonusDao.GetAll().ToList();
            var first = new Business.UserBonus { BonusType = "DamageBuff" };
            var second = new Business.UserBonus { BonusType = "EarnCoinBuff" };
            UserBonusDao.Create(first);
            UserBonusDao.Create(second);

            // Create writes the new id back into the object it is given; the lookup by the second
            // id then has to find exactly one row, carrying that row's own BonusType.
            Assert.True(first.UserBonusId > 0);
            Assert.NotEqual(first.UserBonusId, second.UserBonusId);
            Assert.Equal("EarnCoinBuff", UserBonusDao.GetAll().Single(x => x.UserBonusId == second.UserBonusId).BonusType);
        }

        [Fact]
        public void ConfigTableReadsBackWhatTheScriptPutThere()
        {
            var initialConfig = InitialConfigDao.GetAll().First();

            // Pooling=False makes disposing this connection really close the file, so Dispose can
            // still delete the folder.
            using (var raw = new SqliteConnection("Data Source=" + _database.DatabasePath + ";Pooling=False"))
            {
                raw.Open();
                var command = raw.CreateCommand();
                // Reads the lowest rowid, so the test holds only if
                // InitialConfigDao.GetAll().First() returns that same row; the raw values come
                // first in each Assert.Equal as the expected side.
                command.CommandText = "SELECT initial_coin, initial_gem, initial_orb FROM initial_config ORDER BY rowid LIMIT 1";
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(reader.GetInt32(0), initialConfig.InitialCoin);
                    Assert.Equal(reader.GetInt32(1), initialConfig.InitialGem);
                    Assert.Equal(reader.GetInt32(2), initialConfig.InitialOrb);
                }
            }
        }
    }
}
