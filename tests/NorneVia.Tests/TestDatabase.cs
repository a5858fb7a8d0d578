/*
 * A fresh copy of the app's database file goes into a temporary folder, and the class serves as
 * both its ISQLite and its container. Its constructor builds a table of factories by reflection,
 * one for each repository interface and one for the event aggregator. Repository<T> and the
 * SyncManager resolve from that table. The static connections held by the repository base class
 * are closed when it is built and when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NorneVia.APIService;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Data.SqLiteRepositories;
using NorneVia.DeviceManagers;
using NorneVia.Services;
using Prism.Events;
using Prism.Ioc;

namespace NorneVia.Tests
{
    /// <summary>
    /// A fresh copy of the app's raw database in a temporary folder, with the repositories and
    /// the sync wired as App.RegisterTypes wires them.
    /// </summary>
    public sealed class TestDatabase : ISQLite, IContainerProvider, IDisposable
    {
        readonly string _folder = Directory.CreateTempSubdirectory("nornevia-db").FullName;
        readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();

        public TestDatabase()
        {
            // Static connections left by an earlier test would still point at its file, so they
            // are closed right after the copy.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "raw", "NorneVia.db"), GetDatabasePath());
            CloseConnections();
            // Every concrete type in the repository namespace is registered under each of its
            // interfaces from the contract namespace. Each Resolve builds a new repository on this
            // database.
            foreach (var repository in typeof(SQLiteDataRepositoryBase<>).Assembly.GetTypes().Where(t => !t.IsAbstract && t.Namespace == typeof(RegionSQLiteRepository).Namespace))
            {
                foreach (var contract in repository.GetInterfaces().Where(i => i.Namespace == typeof(IRegionRepository).Namespace))
                {
                    _registrations[contract] = () => Activator.CreateInstance(repository, (ISQLite)this);
                }
            }
            _registrations[typeof(IEventAggregator)] = () => Events;
        }

        public IEventAggregator Events { get; } = new EventAggregator();

        public string GetDatabasePath() => Path.Combine(_folder, "NorneVia.db");

        /// <summary>
        /// A type with no registration throws from the dictionary lookup.
        /// </summary>
        public object Resolve(Type type) => _registrations[type]();

        public T Repository<T>() => (T)Resolve(typeof(T));

        public SyncManager SyncManager(string apiUrl)
        {
            // The address is a static setting, so the SyncManager built here and any service made
            // later in the process use it. Customer 5 is the id the tests query.
            WelrorelApiSettings.RestApiUrl1 = apiUrl;
            return new SyncManager(new WELRORELService(5, "key"), Events, this);
        }

        /// <summary>
        /// The repositories share one connection per entity type for the whole process; closing
        /// them lets the next repository open this test's file.
        /// </summary>
        static void CloseConnections()
        {
            // Only types whose direct base is a closed SQLiteDataRepositoryBase<T> are taken. Each
            // closed type has its own static "database" field.
            foreach (var repository in typeof(SQLiteDataRepositoryBase<>).Assembly.GetTypes().Where(t => t.BaseType?.IsGenericType == true && t.BaseType.GetGenericTypeDefinition() == typeof(SQLiteDataRepositoryBase<>)))
            {
                var field = repository.BaseType.GetField("database", BindingFlags.NonPublic | BindingFlags.Static);
                (field.GetValue(null) as SQLite.SQLiteAsyncConnection)?.CloseAsync().Wait();
                field.SetValue(null, null);
            }
        }

        public void Dispose()
        {
            CloseConnections();
            // Pooled connections are cleared too before the folder and its file are deleted.
            SQLite.SQLiteAsyncConnection.ResetPool();
            Directory.Delete(_folder, true);
        }
    }
}
