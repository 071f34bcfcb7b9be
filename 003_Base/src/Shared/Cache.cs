/*
 * Keeps one lazily created Cache whose constants are loaded as string key/value pairs from a
 * SQLite configuration query into a static dictionary. GetInstance builds the instance and loads
 * it on first use. GetConstant looks values up by the enum member's name and converts them to the
 * requested type. UpdateConstant writes one value, then reloads the whole dictionary. Dispose
 * clears both statics, so the next GetInstance reloads from the database.
 */
using System;
using System.Collections.Generic;

using PelnoDor.DAL;
using static PelnoDor.DAL.Enums;

namespace PelnoDor.Shared
{
    public sealed class Cache : IDisposable
    {
        private static Cache _cache;
        private static Dictionary<string, string> _constants;

        public static Cache GetInstance()
        {
            if (_cache == null)
            {
                _cache = new Cache();
                try
                {
                    _cache.Init();
                }
                catch (Exception)
                {
                    // If loading throws, the instance is discarded so the next call retries the
                    // load instead of returning an empty cache.
                    _cache = null;
                    throw;
                }
            }

            return _cache;
        }

        public void Dispose()
        {
            _constants = null;
            _cache = null;
        }

        private void Init()
        {
            SetupConstants();
        }

        private void SetupConstants()
        {
            _constants = new Dictionary<string, string>(SqliteManager.ExecuteConfigurationQuery(SqliteQueries.GetConstants));
        }

        public T GetConstant<T>(Constant constant)
        {
            if (_constants is null)
                return default;

            // A missing key, an empty string or DBNull all yield default(T), so for int the result
            // is 0.
            if (!_constants.TryGetValue(constant.ToString(), out string retVal) || string.IsNullOrEmpty(retVal) || DBNull.Value.Equals(retVal))
                return default;

            // For example, "15" with T int gives 15. Text that can't be converted makes ChangeType
            // throw.
            return (T)Convert.ChangeType(retVal, typeof(T));
        }

        public bool UpdateConstant<T>(Constant key, T value)
        {
            bool saved = SqliteManager.ExecuteCommand(
                SqliteCommands.UpdateConstant,
                new string[] {
                    key.ToString(),
                    value is null || DBNull.Value.Equals(value) ? string.Empty : value.ToString()
                }
            );
            // The dictionary is reloaded whether or not the write succeeded, so it mirrors what is
            // now in the database.
            SetupConstants();
            return saved;
        }
    }
}
