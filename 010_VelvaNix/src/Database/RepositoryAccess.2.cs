/*
 * Gives the program one shared IDataRepository, built as an SQLRepository the first time Repo is
 * read and returned unchanged on every later read.
 */
using System;
using ClientModels;
using CommandCommunication.Interface;
using DadexModels.Model;
using DatabaseClasses;
using DatabaseClasses.DadexDB;
using DatabaseClasses.PreferenceDB;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Service.Pdf.Creator;
using VelvaNix.ViewModel.DataBase;
using VelvaNix.ViewModel.Receive;
using CommandCommunication.DADEX;
using SELROVIA.Modbus;
using SELROVIA.Modbus.Communication;
using SQLite;
using System.Windows;

namespace VelvaNix.DataBase {
    public sealed class RepositoryAccess {
        /// <summary>
        /// Lazy in its default mode runs the factory at most once, even when several threads read
        /// Repo first at the same time.
        /// </summary>
        private static readonly Lazy<IDataRepository> _lazy
            = new Lazy<IDataRepository>(() => CreateDataRepository());

        public static IDataRepository Repo => _lazy.Value;

        private static IDataRepository CreateDataRepository()
        {
            return new SQLRepository();
        }
    }
}
