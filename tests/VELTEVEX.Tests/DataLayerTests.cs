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
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "veltevex-data-" + Guid.NewGuid().ToString("N"));
        private MTDSQLiteDatabaseService _database = new MTDSQLiteDatabaseService();

        public DataLayerTests()
        {
            Directory.CreateDirectory(_folder);
            Application.persistentDataPath = _folder;
            _database.Open();
        }

        public void Dispose()
        {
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

            Assert.True(first.UserBonusId > 0);
            Assert.NotEqual(first.UserBonusId, second.UserBonusId);
            Assert.Equal("EarnCoinBuff", UserBonusDao.GetAll().Single(x => x.UserBonusId == second.UserBonusId).BonusType);
        }

        [Fact]
        public void SavedChangeIsReadBackFromANewConnectionAfterCommit()
        {
            UserDataDao.GetAll().ToList();
            var userData = new Business.UserData { CurrentMapId = 1, UserCoin = 10, ActionType = "WaitForStart" };
            UserDataDao.Create(userData);
            userData.UserCoin = 1234;
            userData.LaunchTime = new DateTime(2024, 5, 6, 7, 8, 9);
            UserDataDao.Save(userData);

            // What UserService.CommitUnitOfWork and CommitDatabase do.
            var connection = IDataAccessObjectExtensionMethods.Connection;
            connection.BeginTransaction();
            IDataAccessObjectExtensionMethods.UnitOfWork.Commit();
            connection.Commit();
            _database.Close();
            _database = new MTDSQLiteDatabaseService();
            _database.Open();

            var saved = UserDataDao.GetAll().Single();
            Assert.Equal(userData.UserId, saved.UserId);
            Assert.Equal(1234, saved.UserCoin);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), saved.LaunchTime);
        }

        [Fact]
        public void ConfigTableReadsBackWhatTheScriptPutThere()
        {
            var initialConfig = InitialConfigDao.GetAll().First();

            using (var raw = new SqliteConnection("Data Source=" + _database.DatabasePath + ";Pooling=False"))
            {
                raw.Open();
                var command = raw.CreateCommand();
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
