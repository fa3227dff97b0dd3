/*
 * Shows a countdown with colour stages driven by CounterTimeMessage. A message carrying a TimeSpan
 * stops any running counter and starts a new one that reports progress here and calls the
 * message's finish callback. A message without a TimeSpan only stops the current counter. Red
 * starts at one minute or less left, yellow at ten seconds or less, and green replaces yellow on
 * finish.
 */
using System;

using GalaSoft.MvvmLight;

using VelvaNix.Message;
using VelvaNix.ViewModel;
using Tools.Helper;

namespace VelvaNix.ViewModel.SubViewModel
{
  public class CounterViewModel : ViewModelBase
  {
    #region Privates

    private bool _isGreenVisible;
    private bool _isYellowVisible;
    private bool _isRedVisible;
    private bool _isLabelVisible;
    private Counter _counter;
    #endregion


    #region Constructor

    public CounterViewModel()
    {
      MessengerInstance.Register<CounterTimeMessage>(this, (msg) =>
      {
        if (msg.TimeSpan is TimeSpan time)
        {
          if (Counter != null)
          {
            DoFinished();
          }
          IsLabelVisible = true;
          Counter = new Counter(time) { OnChanged = OnCounterChanged };
          Counter.OnFinished += OnCounterFinished;
          // Both finish handlers are attached to the new Counter before Start, so msg.OnFinished
          // runs when this countdown ends.
          Counter.OnFinished += msg.OnFinished;
          Counter.Start();
        }
        else
        {
          if (Counter != null)
          {
              DoFinished();
          }
        }
      });
    }

    private void DoFinished()
    {
      this.IsLabelVisible = false;
      this.IsGreenVisible = false;
      this.IsYellowVisible = false;
      this.IsRedVisible = false;
      Counter.Stop();
    }

    private void OnCounterFinished(TimeSpan obj)
    {
      IsYellowVisible = false;
      IsGreenVisible = true;
    }

    /// <summary>
    /// Stages only advance while green is off. Red shows at 60 seconds or less, and yellow from 10
    /// seconds, which turns red off. For example, at 45 seconds left red shows, and at 9 seconds
    /// red hides and yellow shows. A countdown that starts at 10 seconds sets red and then clears
    /// it in the same call.
    /// </summary>
    private void OnCounterChanged(TimeSpan obj)
    {
      if (!IsGreenVisible)
      {
        if (!IsRedVisible && !IsYellowVisible && IsRedStage())
        {
          IsRedVisible = true;
        }
        if (!IsYellowVisible && IsYellowStage())
        {
          IsRedVisible = false;
          IsYellowVisible = true;
        }
      }
    }

    private bool IsYellowStage() => Counter.TimeToGo.TotalSeconds <= 10;
    private bool IsRedStage() => Counter.TimeToGo.TotalMinutes <= 1;

    #endregion

    #region Public Properties

    public bool IsGreenVisible
    {
      get => _isGreenVisible;
      set => Set(ref _isGreenVisible, value);
    }

    public bool IsYellowVisible
    {
      get => _isYellowVisible;
      set => Set(ref _isYellowVisible, value);
    }

    public bool IsRedVisible
    {
      get => _isRedVisible;
      set => Set(ref _isRedVisible, value);
    }

    public bool IsLabelVisible
    {
      get => _isLabelVisible;
      set => Set(ref _isLabelVisible, value);
    }

    public Counter Counter
    {
      get => _counter;
      set => Set(ref _counter, value);
    }



    #endregion
  }
}
