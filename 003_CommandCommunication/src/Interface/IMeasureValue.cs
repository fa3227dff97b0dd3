/*
 * Declares what a table, graph or statistic needs from one measured quantity: its identity (Name,
 * Unit, ValueID), its values as an observable collection and as plain lists, the derived average,
 * minimum, maximum and start-to-end difference with first and last dates, and the StrFormat and
 * Digits settings behind the formatted texts.
 */
using CommandCommunication.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommandCommunication.Interface
{
    /// <summary>
    /// One measured quantity with its time-stamped values, statistics and formatting.
    /// </summary>
    public interface IMeasureValue
    {
        string Name { get; }

        string Unit { get; }

        int ValueID { get; }

        ObservableCollection<DateValue> ValueList { get; }

        IList<DateValue> GetValueList { get; }

        IList<DateValue> GetAverageList { get; }

        string FormatedValue { get; }

        string FormatedDiffValue { get; }

        string GetFormatedValue(double value);

        void MakeFormatedValue();

        double AvgValue { get; }

        double MinValue { get; }

        double MaxValue { get; }

        double DiffStartEnd { get; }

        DateTime GetFirstDate { get; }

        DateTime GetLastDate { get; }

        string StrFormat { get; }

        uint Digits { get; }
    }
}
