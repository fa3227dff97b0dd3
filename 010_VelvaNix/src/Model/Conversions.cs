/*
 * Registers unit conversions for pressure, temperature and time with UnitConverter, each as a
 * Func<double, double> keyed by a pair of PropertiesId values cast to int. Each nested group has
 * an Init method that passes UnitConverter.RegisterConversion a source id, a target id and the
 * delegate read from a static property of a per-unit class. The pressure classes share linear
 * scale factors from BaseDraft. Most of them build a conversion by chaining another unit's
 * delegate and multiplying the result by a power-of-ten factor, so a change to one base factor
 * spreads to every conversion that chains through it. Temperature uses offset formulas, and time
 * goes through TimeSpan.
 */
using System;
using static System.TimeSpan;

namespace VelvaNix.Model
{
    /// <summary>
    /// This class allows to register the different conversions at the beginning of the application.
    /// 
    /// To add a new conversion, create a new nested public static class in the nested class that represents the actual unit, i.e in the class Pa. If this class does not yet exist, create a new class that extends BaseDraft.
    /// 
    /// </summary>
    public static class Conversions
    {
        /// <summary>
        /// Groups the pressure ("draft") units. Init wires them up, and there is one class per unit
        /// deriving from BaseDraft. Every pressure delegate is a linear multiplier. That is why the
        /// code can scale an output by a power-of-ten factor instead of converting the input first:
        /// the two give the same result. For example, 100 Pa converted as 100 × 0.01 hPa and then
        /// to mmH2O gives the same value as converting 100 hPa to mmH2O and then multiplying by
        /// 0.01.
        /// </summary>
        public class Draft
        {
            /// <summary>
            /// Registers 13 blocks of 12 calls, one block per source unit. Each block pairs the
            /// unit with every other pressure unit and never with itself, so 156 ordered pairs are
            /// registered in all. The ids are cast to int because RegisterConversion takes integer
            /// ids. Each third argument is a static property read at this point, so whatever
            /// delegate the getter returns at that moment is what gets handed to UnitConverter.
            /// </summary>
            public static void Init()
            {
                //Pa
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureMmH2O, Pa.ToMmH2O);
                // The argument order is source id, then target id, then the delegate that maps a
                // source value to a target value. Swapping the two ids would file the conversion
                // under the reverse direction while the delegate still computes the original one.
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureCmH2O, Pa.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureHPa, Pa.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureMilliBar, Pa.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureTorr, Pa.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureMmHg, Pa.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureInH2O, Pa.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureKPa, Pa.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureInHg, Pa.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressurePsi, Pa.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureBar, Pa.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePa, (int)PropertiesId.PressureMPa, Pa.ToMPa);
                //MmH2O
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressurePa, MmH2O.ToPa);
                // As in the other blocks, the class named in the delegate (MmH2O here) must match
                // the source id in the first argument. The delegate interprets its input in that
                // class's unit.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureCmH2O, MmH2O.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureHPa, MmH2O.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureMilliBar, MmH2O.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureTorr, MmH2O.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureMmHg, MmH2O.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureInH2O, MmH2O.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureKPa, MmH2O.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureInHg, MmH2O.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressurePsi, MmH2O.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureBar, MmH2O.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmH2O, (int)PropertiesId.PressureMPa, MmH2O.ToMPa);
                //CmH2O
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressurePa, CmH2O.ToPa);
                // CmH2O conversions mostly delegate to MmH2O and scale by 10, so values registered
                // here depend on the MmH2O factors.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureMmH2O, CmH2O.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureHPa, CmH2O.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureMilliBar, CmH2O.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureTorr, CmH2O.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureMmHg, CmH2O.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureInH2O, CmH2O.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureKPa, CmH2O.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureInHg, CmH2O.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressurePsi, CmH2O.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureBar, CmH2O.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureCmH2O, (int)PropertiesId.PressureMPa, CmH2O.ToMPa);
                //HPa
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressurePa, HPa.ToPa);
                // HPa holds most of the directly stated pressure factors. Many other unit classes
                // reach their targets through the HPa delegates registered in this block.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureMmH2O, HPa.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureCmH2O, HPa.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureMilliBar, HPa.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureTorr, HPa.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureMmHg, HPa.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureInH2O, HPa.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureKPa, HPa.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureInHg, HPa.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressurePsi, HPa.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureBar, HPa.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureHPa, (int)PropertiesId.PressureMPa, HPa.ToMPa);
                //MilliBar
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressurePa, MilliBar.ToPa);
                // MilliBar reuses the HPa delegates for several targets because the code treats 1
                // mbar as exactly 1 hPa.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureMmH2O, MilliBar.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureCmH2O, MilliBar.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureHPa, MilliBar.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureTorr, MilliBar.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureMmHg, MilliBar.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureInH2O, MilliBar.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureKPa, MilliBar.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureInHg, MilliBar.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressurePsi, MilliBar.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureBar, MilliBar.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMilliBar, (int)PropertiesId.PressureMPa, MilliBar.ToMPa);
                //Torr
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressurePa, Torr.ToPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureMmH2O, Torr.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureCmH2O, Torr.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureHPa, Torr.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureMilliBar, Torr.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureMmHg, Torr.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureInH2O, Torr.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureKPa, Torr.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureInHg, Torr.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressurePsi, Torr.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureBar, Torr.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureTorr, (int)PropertiesId.PressureMPa, Torr.ToMPa);
                //MmHg
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressurePa, MmHg.ToPa);
                // The delegates passed in this block are registered even though their results
                // depend on MmHg.ToPa and MmHg.ToMmH2O, which the derived members chain through.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureMmH2O, MmHg.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureCmH2O, MmHg.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureHPa, MmHg.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureMilliBar, MmHg.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureTorr, MmHg.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureInH2O, MmHg.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureKPa, MmHg.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureInHg, MmHg.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressurePsi, MmHg.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureBar, MmHg.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMmHg, (int)PropertiesId.PressureMPa, MmHg.ToMPa);
                //InH2O
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressurePa, InH2O.ToPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureMmH2O, InH2O.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureCmH2O, InH2O.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureHPa, InH2O.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureMilliBar, InH2O.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureTorr, InH2O.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureMmHg, InH2O.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureKPa, InH2O.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureInHg, InH2O.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressurePsi, InH2O.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureBar, InH2O.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInH2O, (int)PropertiesId.PressureMPa, InH2O.ToMPa);
                //KPa
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressurePa, KPa.ToPa);
                // KPa conversions scale HPa results by 10, the kPa-to-hPa factor.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureMmH2O, KPa.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureCmH2O, KPa.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureHPa, KPa.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureMilliBar, KPa.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureTorr, KPa.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureMmHg, KPa.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureInH2O, KPa.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureInHg, KPa.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressurePsi, KPa.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureBar, KPa.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureKPa, (int)PropertiesId.PressureMPa, KPa.ToMPa);
                //InHg
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressurePa, InHg.ToPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureMmH2O, InHg.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureCmH2O, InHg.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureHPa, InHg.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureMilliBar, InHg.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureTorr, InHg.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureMmHg, InHg.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureInH2O, InHg.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureKPa, InHg.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressurePsi, InHg.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureBar, InHg.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureInHg, (int)PropertiesId.PressureMPa, InHg.ToMPa);
                //Psi
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressurePa, Psi.ToPa);
                // Psi holds its own factors for Pa and CmH2O. Its HPa, MilliBar, KPa, Bar and MPa
                // conversions are derived from ToPa.
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureMmH2O, Psi.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureCmH2O, Psi.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureHPa, Psi.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureMilliBar, Psi.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureTorr, Psi.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureMmHg, Psi.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureInH2O, Psi.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureKPa, Psi.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureInHg, Psi.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureBar, Psi.ToBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressurePsi, (int)PropertiesId.PressureMPa, Psi.ToMPa);
                //Bar
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressurePa, Bar.ToPa);
                // Bar conversions scale HPa results by 1000, the bar-to-hPa factor.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureMmH2O, Bar.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureCmH2O, Bar.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureHPa, Bar.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureMilliBar, Bar.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureTorr, Bar.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureMmHg, Bar.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureInH2O, Bar.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureKPa, Bar.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureInHg, Bar.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressurePsi, Bar.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureBar, (int)PropertiesId.PressureMPa, Bar.ToMPa);
                //MPa
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressurePa, MPa.ToPa);
                // MPa conversions scale HPa results by 10000, the MPa-to-hPa factor.
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureMmH2O, MPa.ToMmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureCmH2O, MPa.ToCmH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureHPa, MPa.ToHPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureMilliBar, MPa.ToMilliBar);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureTorr, MPa.ToTorr);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureMmHg, MPa.ToMmHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureInH2O, MPa.ToInH2O);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureKPa, MPa.ToKPa);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureInHg, MPa.ToInHg);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressurePsi, MPa.ToPsi);
                UnitConverter.RegisterConversion((int)PropertiesId.PressureMPa, (int)PropertiesId.PressureBar, MPa.ToBar);
            }

            /// <summary>
            /// This class differs from the class UnitConverter that it's only containing the draft.
            /// 
            /// Taking the Pascal as base.
            /// 
            /// </summary>
            public class BaseDraft
            {
                /// <summary>
                /// This property represents the conversion from pascal to hectopascal.
                /// </summary>
                protected static Func<double, double> PaToHPa => x => x * 0.01;
                /// <summary>
                /// This property represents the conversion from pascal to kilopascal.
                /// </summary>
                protected static Func<double, double> PaToKPa => x => x * 0.001;
                /// <summary>
                /// This property represents the conversion from pascal to megapascal.
                /// </summary>
                protected static Func<double, double> PaToMPa => x => x * 0.000001;
                /// <summary>
                /// This property represents the conversion from pascal to millibar.
                /// </summary>
                protected static Func<double, double> PaToMilliBar => x => x * 0.01;
                /// <summary>
                /// This property represents the conversion from pascal to bar.
                /// </summary>
                protected static Func<double, double> PaToBar => x => x * 0.00001;
                #region HPa
                /// <summary>
                /// This property represents the conversion from hectopascal to pascal.
                /// </summary>
                protected static Func<double, double> HPaToPa => x => x * 100;
                /// <summary>
                /// This property represents the conversion from hectopascal to kilopascal.
                /// </summary>
                protected static Func<double, double> HPaToKPa => x => x * 0.1;
                /// <summary>
                /// This property represents the conversion from hectopascal to megapascal.
                /// </summary>
                protected static Func<double, double> HPaToMPa => x => x * 0.0001;
                /// <summary>
                /// This property represents the conversion from hectopascal to millibar.
                /// </summary>
                protected static Func<double, double> HPaToMilliBar => x => x;
                /// <summary>
                /// This property represents the conversion from hectopascal to bar.
                /// </summary>
                protected static Func<double, double> HPaToBar => x => x * 0.001;
                #endregion
                #region KPa
                /// <summary>
                /// This property represents the conversion from kilopascal to hectopascal.
                /// </summary>
                protected static Func<double, double> KPaToHPa => x => x * 10;
                #endregion
                #region Bar
                /// <summary>
                /// This property represents the conversion from bar to hectopascal.
                /// </summary>
                protected static Func<double, double> BarToHPa => x => x * 1000;
                #endregion
                #region MPa
                /// <summary>
                /// This property represents the conversion from megapascal to hectopascal.
                /// </summary>
                protected static Func<double, double> MPaToHPa => x => x * 10000;
                #endregion
                #region MmH2O
                /// <summary>
                /// This property represents the conversion from millimeter of water to centimeter of water.
                /// </summary>
                protected static Func<double, double> MmH2OToCmH2O => x => x * 0.1;
                /// <summary>
                /// This property represents the conversion from centimeter of water to millimeter of water.
                /// </summary>
                protected static Func<double, double> CmH2OToMmH2O => x => x * 10;
                #endregion
            }
            /// <summary>
            /// Pascal as the source unit. Conversions to units with a stated hPa factor call the
            /// matching HPa delegate and multiply by 0.01, since 1 Pa is 0.01 hPa. Conversions to
            /// SI multiples go through ToHPa first.
            /// </summary>
            public class Pa : BaseDraft
            {
                /// <summary>
                /// 100 Pa: HPa.ToMmH2O(100) = 1019.7, then × 0.01 = 10.197 mmH2O.
                /// </summary>
                public static Func<double, double> ToMmH2O => x => PaToHPa(HPa.ToMmH2O(x));
                /// <summary>
                /// Chains through ToMmH2O, then multiplies by 0.1. For 100 Pa: 10.197 × 0.1 =
                /// 1.0197 cmH2O.
                /// </summary>
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                public static Func<double, double> ToHPa => x => PaToHPa(x);
                /// <summary>
                /// HPaToMilliBar is the identity, so this returns the same value as ToHPa. For
                /// example, 250 Pa gives 2.5 mbar.
                /// </summary>
                public static Func<double, double> ToMilliBar => x => HPaToMilliBar(ToHPa(x));
                public static Func<double, double> ToTorr => x => PaToHPa(HPa.ToTorr(x));
                public static Func<double, double> ToMmHg => x => PaToHPa(HPa.ToMmHg(x));
                public static Func<double, double> ToInH2O => x => PaToHPa(HPa.ToInH2O(x));
                /// <summary>
                /// 2500 Pa: ToHPa gives 25, then × 0.1 = 2.5 kPa.
                /// </summary>
                public static Func<double, double> ToKPa => x => HPaToKPa(ToHPa(x));
                public static Func<double, double> ToInHg => x => PaToHPa(HPa.ToInHg(x));
                public static Func<double, double> ToPsi => x => PaToHPa(HPa.ToPsi(x));
                /// <summary>
                /// 2500 Pa: 25 hPa × 0.001 = 0.025 bar. ToMPa below uses the same route with ×
                /// 0.0001, giving 0.0025 MPa.
                /// </summary>
                public static Func<double, double> ToBar => x => HPaToBar(ToHPa(x));
                public static Func<double, double> ToMPa => x => HPaToMPa(ToHPa(x));
            }
            /// <summary>
            /// Millimetre of water as the source unit. ToPa carries the only water-to-pascal
            /// factor, and the HPa, MilliBar, KPa, Bar and MPa conversions all multiply its result
            /// by BaseDraft factors. CmH2O.ToPa also builds on it, so changing this factor moves
            /// every conversion that starts from water column.
            /// </summary>
            public class MmH2O : BaseDraft
            {
                /// <summary>
                /// Every conversion here that goes through pascals inherits this factor. For
                /// example, 10 mmH2O gives 98.0638 Pa.
                /// </summary>
                public static Func<double, double> ToPa => x => x * 9.80638;
                public static Func<double, double> ToCmH2O => x =>  MmH2OToCmH2O(x);
                /// <summary>
                /// 10 mmH2O: 98.0638 Pa × 0.01 = 0.980638 hPa. ToMilliBar on the next line uses the
                /// same 0.01 factor, so both give the same number.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                /// <summary>
                /// Torr and mmHg use the same factor here, so the code treats the two units as
                /// equal. HPa.ToTorr and HPa.ToMmHg do the same.
                /// </summary>
                public static Func<double, double> ToTorr => x => x * 0.073554;
                public static Func<double, double> ToMmHg => x => x * 0.073554;
                public static Func<double, double> ToInH2O => x => x * 0.039408;
                /// <summary>
                /// 10 mmH2O: 98.0638 Pa × 0.001 = 0.0980638 kPa.
                /// </summary>
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => x * 0.002896;
                public static Func<double, double> ToPsi => x => x * 0.0014223;
                /// <summary>
                /// 10 mmH2O: 98.0638 × 0.00001 = 0.000980638 bar. ToMPa multiplies by 0.000001
                /// instead.
                /// </summary>
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Centimetre of water as the source unit. Every member either calls a MmH2O delegate
            /// and multiplies the result by 10, or derives from ToPa. So all results here scale the
            /// MmH2O factors by ten.
            /// </summary>
            public class CmH2O : BaseDraft
            {
                /// <summary>
                /// The factor of 10 is applied to the pascal result rather than to the input.
                /// Because the conversion is linear, both orders give the same value. For example,
                /// 1 cmH2O: 9.80638 × 10 = 98.0638 Pa.
                /// </summary>
                public static Func<double, double> ToPa => x => CmH2OToMmH2O(MmH2O.ToPa(x));
                /// <summary>
                /// Simply x × 10. This is the inverse of MmH2O.ToCmH2O, which multiplies by 0.1.
                /// </summary>
                public static Func<double, double> ToMmH2O => x => CmH2OToMmH2O(x);
                /// <summary>
                /// 1 cmH2O: 98.0638 Pa × 0.01 = 0.980638 hPa.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                /// <summary>
                /// 2 cmH2O: 2 × 0.073554 = 0.147108, then × 10 = 1.47108 torr.
                /// </summary>
                public static Func<double, double> ToTorr => x => CmH2OToMmH2O(MmH2O.ToTorr(x));
                public static Func<double, double> ToMmHg => x => CmH2OToMmH2O(MmH2O.ToMmHg(x));
                public static Func<double, double> ToInH2O => x => CmH2OToMmH2O(MmH2O.ToInH2O(x));
                /// <summary>
                /// These derived members reuse this class's ToPa, not MmH2O.ToPa, so the factor of
                /// 10 is already included.
                /// </summary>
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => CmH2OToMmH2O(MmH2O.ToInHg(x));
                public static Func<double, double> ToPsi => x => CmH2OToMmH2O(MmH2O.ToPsi(x));
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Hectopascal as the source unit. Its directly stated factors (mmH2O, torr, mmHg,
            /// inH2O, inHg, psi) are what the Pa, KPa, MilliBar, Bar and MPa classes reuse and
            /// rescale. A change to any of these numbers changes the matching conversion for all of
            /// those units.
            /// </summary>
            public class HPa : BaseDraft
            {
                /// <summary>
                /// The base that KPa, Bar and MPa build their own ToPa on by multiplying this
                /// result.
                /// </summary>
                public static Func<double, double> ToPa => x => x * 100;
                /// <summary>
                /// Pa.ToMmH2O, KPa.ToMmH2O, Bar.ToMmH2O and MPa.ToMmH2O all scale this factor.
                /// MilliBar.ToMmH2O returns this same delegate.
                /// </summary>
                public static Func<double, double> ToMmH2O => x => x * 10.197;
                /// <summary>
                /// 10 hPa: 101.97 mmH2O × 0.1 = 10.197 cmH2O.
                /// </summary>
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// Goes out to pascals and back: 5 hPa gives 500 Pa, then × 0.01 = 5 mbar.
                /// </summary>
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                /// <summary>
                /// Shares its factor with ToMmHg on the next line, so both targets return the same
                /// number for any input.
                /// </summary>
                public static Func<double, double> ToTorr => x => x * 0.7501;
                public static Func<double, double> ToMmHg => x => x * 0.7501;
                public static Func<double, double> ToInH2O => x => x * 0.4015;
                /// <summary>
                /// 5 hPa: 500 Pa × 0.001 = 0.5 kPa. ToBar and ToMPa follow the same pattern and
                /// give 0.005 bar and 0.0005 MPa.
                /// </summary>
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => x * 0.02953;
                /// <summary>
                /// Bar.ToPsi and MPa.ToPsi scale this factor by 1000 and 10000, giving 14.5 psi per
                /// bar and 145 psi per MPa.
                /// </summary>
                public static Func<double, double> ToPsi => x => x * 0.0145;
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Millibar as the source unit, treated as numerically equal to hectopascal. Several
            /// members return the HPa delegates themselves instead of wrapping them, so any change
            /// to HPa applies here unchanged.
            /// </summary>
            public class MilliBar : BaseDraft
            {
                /// <summary>
                /// Uses the hPa-to-Pa factor directly. For example, 3 mbar gives 300 Pa.
                /// </summary>
                public static Func<double, double> ToPa => x => HPaToPa(x);
                /// <summary>
                /// A method group taken from the HPa property. It is the HPa delegate itself, so
                /// the result is exactly what the HPa conversion gives for the same number.
                /// </summary>
                public static Func<double, double> ToMmH2O => HPa.ToMmH2O;
                public static Func<double, double> ToCmH2O => HPa.ToCmH2O;
                /// <summary>
                /// Identity: the millibar value is returned as the hectopascal value.
                /// </summary>
                public static Func<double, double> ToHPa => x => x;
                public static Func<double, double> ToTorr => HPa.ToTorr;
                public static Func<double, double> ToMmHg => HPa.ToMmHg;
                public static Func<double, double> ToInH2O => HPa.ToInH2O;
                /// <summary>
                /// 3 mbar: 300 Pa × 0.001 = 0.3 kPa. ToBar and ToMPa use the same ToPa result.
                /// </summary>
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => HPa.ToInHg;
                public static Func<double, double> ToPsi => HPa.ToPsi;
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Torr as the source unit, with its own factors for pascal and psi. ToHPa, ToMilliBar,
            /// ToKPa, ToBar and ToMPa scale ToPa, and ToCmH2O scales ToMmH2O by 0.1.
            /// </summary>
            public class Torr : BaseDraft
            {
                /// <summary>
                /// 1 torr gives 133.322368 Pa. Every pascal-based member in this class inherits
                /// this value.
                /// </summary>
                public static Func<double, double> ToPa => x => x * 133.322368;
                public static Func<double, double> ToMmH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// 1 torr: 133.322368 × 0.01 = 1.33322368 hPa. ToMilliBar uses the same factor.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToMmHg => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToInH2O => x => throw new NotImplementedException("This conversion is not implemented");
                /// <summary>
                /// 1 torr: 133.322368 × 0.001 = 0.133322368 kPa. ToBar gives 0.00133322368.
                /// </summary>
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => throw new NotImplementedException("This conversion is not implemented");
                /// <summary>
                /// A direct factor that does not go through ToPa. Changing ToPa will not change it.
                /// </summary>
                public static Func<double, double> ToPsi => x => x * 0.01933677;
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Millimetre of mercury as the source unit. ToCmH2O depends on ToMmH2O. ToHPa,
            /// ToMilliBar, ToKPa, ToBar and ToMPa depend on ToPa, so their results follow whatever
            /// those two give.
            /// </summary>
            public class MmHg : BaseDraft
            {
                public static Func<double, double> ToPa => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToMmH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// Applies the 0.01 Pa-to-hPa factor to this class's ToPa result.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToInH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToPsi => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Inch of water as the source unit, with the same layout as MmHg. ToCmH2O scales this
            /// class's ToMmH2O, and the SI conversions scale its ToPa.
            /// </summary>
            public class InH2O : BaseDraft
            {
                public static Func<double, double> ToPa => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToMmH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// Applies the Pa-to-hPa factor to ToPa. ToMilliBar on the next line applies the
                /// same 0.01.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToMmHg => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToPsi => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Kilopascal as the source unit. Most conversions call the HPa delegate and multiply
            /// by 10, because 1 kPa equals 10 hPa. The SI multiples go through ToPa.
            /// </summary>
            public class KPa : BaseDraft
            {
                /// <summary>
                /// 2 kPa: HPa.ToPa(2) = 200, then × 10 = 2000 Pa.
                /// </summary>
                public static Func<double, double> ToPa => x => KPaToHPa(HPa.ToPa(x));
                /// <summary>
                /// 2 kPa: 2 × 10.197 = 20.394, then × 10 = 203.94 mmH2O.
                /// </summary>
                public static Func<double, double> ToMmH2O => x => KPaToHPa(HPa.ToMmH2O(x));
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// Goes through pascals: 2 kPa gives 2000 Pa, then × 0.01 = 20 hPa.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => KPaToHPa(HPa.ToTorr(x));
                public static Func<double, double> ToMmHg => x => KPaToHPa(HPa.ToMmHg(x));
                public static Func<double, double> ToInH2O => x => KPaToHPa(HPa.ToInH2O(x));
                public static Func<double, double> ToInHg => x => KPaToHPa(HPa.ToInHg(x));
                /// <summary>
                /// 1 kPa: 0.0145 × 10 = 0.145 psi.
                /// </summary>
                public static Func<double, double> ToPsi => x => KPaToHPa(HPa.ToPsi(x));
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Inch of mercury as the source unit. ToCmH2O is derived from ToMmH2O, and the HPa,
            /// MilliBar, KPa, Bar and MPa members from ToPa.
            /// </summary>
            public class InHg : BaseDraft
            {
                public static Func<double, double> ToPa => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToMmH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// Pa-to-hPa factor on this class's ToPa result. ToKPa, ToBar and ToMPa apply
                /// 0.001, 0.00001 and 0.000001 to the same result.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToMmHg => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToInH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToPsi => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Psi as the source unit, with stated factors for pascal and centimetre of water. The
            /// SI conversions scale ToPa. ToMmH2O scales ToCmH2O by 10, which is the reverse of the
            /// order the other classes use.
            /// </summary>
            public class Psi : BaseDraft
            {
                /// <summary>
                /// 1 psi gives 6894.7572932 Pa. ToHPa, ToMilliBar, ToKPa, ToBar and ToMPa all start
                /// from this number.
                /// </summary>
                public static Func<double, double> ToPa => x => x * 6894.7572932;
                /// <summary>
                /// Goes through the cmH2O factor: 1 psi gives 70.308893732 cmH2O, then × 10 =
                /// 703.08893732 mmH2O.
                /// </summary>
                public static Func<double, double> ToMmH2O => x => CmH2OToMmH2O(ToCmH2O(x));
                public static Func<double, double> ToCmH2O => x => x * 70.308893732;
                /// <summary>
                /// 1 psi: 6894.7572932 × 0.01 = 68.947572932 hPa.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToMmHg => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToInH2O => x => throw new NotImplementedException("This conversion is not implemented");
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => throw new NotImplementedException("This conversion is not implemented");
                /// <summary>
                /// 1 psi: 6894.7572932 × 0.00001 = 0.068947572932 bar.
                /// </summary>
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Bar as the source unit. Conversions with an HPa counterpart scale that delegate's
            /// output by 1000, because 1 bar equals 1000 hPa. ToHPa, ToMilliBar, ToKPa and ToMPa go
            /// through ToPa.
            /// </summary>
            public class Bar : BaseDraft
            {
                /// <summary>
                /// 1.5 bar: HPa.ToPa(1.5) = 150, then × 1000 = 150000 Pa.
                /// </summary>
                public static Func<double, double> ToPa => x => BarToHPa(HPa.ToPa(x));
                /// <summary>
                /// 1 bar: 10.197 × 1000 = 10197 mmH2O. ToCmH2O below divides that by 10.
                /// </summary>
                public static Func<double, double> ToMmH2O => x => BarToHPa(HPa.ToMmH2O(x));
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// 1 bar: 100000 Pa × 0.01 = 1000 hPa. This is the inverse of the BarToHPa factor
                /// that the other members apply.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => BarToHPa(HPa.ToTorr(x));
                public static Func<double, double> ToMmHg => x => BarToHPa(HPa.ToMmHg(x));
                public static Func<double, double> ToInH2O => x => BarToHPa(HPa.ToInH2O(x));
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => BarToHPa(HPa.ToInHg(x));
                /// <summary>
                /// 1 bar: 0.0145 × 1000 = 14.5 psi.
                /// </summary>
                public static Func<double, double> ToPsi => x => BarToHPa(HPa.ToPsi(x));
                public static Func<double, double> ToMPa => x => PaToMPa(ToPa(x));
            }
            /// <summary>
            /// Megapascal as the source unit. It mirrors Bar with a factor of 10000, because 1 MPa
            /// equals 10000 hPa. HPa delegates are scaled by that factor, and the SI targets go
            /// through ToPa.
            /// </summary>
            public class MPa : BaseDraft
            {
                /// <summary>
                /// 0.2 MPa: HPa.ToPa(0.2) = 20, then × 10000 = 200000 Pa.
                /// </summary>
                public static Func<double, double> ToPa => x => MPaToHPa(HPa.ToPa(x));
                public static Func<double, double> ToMmH2O => x => MPaToHPa(HPa.ToMmH2O(x));
                public static Func<double, double> ToCmH2O => x => MmH2OToCmH2O(ToMmH2O(x));
                /// <summary>
                /// 0.2 MPa: 200000 Pa × 0.01 = 2000 hPa.
                /// </summary>
                public static Func<double, double> ToHPa => x => PaToHPa(ToPa(x));
                public static Func<double, double> ToMilliBar => x => PaToMilliBar(ToPa(x));
                public static Func<double, double> ToTorr => x => MPaToHPa(HPa.ToTorr(x));
                public static Func<double, double> ToMmHg => x => MPaToHPa(HPa.ToMmHg(x));
                public static Func<double, double> ToInH2O => x => MPaToHPa(HPa.ToInH2O(x));
                public static Func<double, double> ToKPa => x => PaToKPa(ToPa(x));
                public static Func<double, double> ToInHg => x => MPaToHPa(HPa.ToInHg(x));
                /// <summary>
                /// 1 MPa: 0.0145 × 10000 = 145 psi.
                /// </summary>
                public static Func<double, double> ToPsi => x => MPaToHPa(HPa.ToPsi(x));
                /// <summary>
                /// 0.2 MPa: 200000 Pa × 0.00001 = 2 bar.
                /// </summary>
                public static Func<double, double> ToBar => x => PaToBar(ToPa(x));
            }
        }

        /// <summary>
        /// Temperature conversions between kelvin, Celsius (the Degree class) and Fahrenheit. They
        /// use offsets as well as factors, so unlike pressure a result cannot be rescaled by a
        /// plain multiplier. Unlike the pressure classes, these classes do not derive from
        /// BaseDraft.
        /// </summary>
        public class Temperature
        {
            /// <summary>
            /// Registers all six ordered pairs of the three temperature units, with the same
            /// (source id, target id, delegate) argument order as the pressure registrations.
            /// </summary>
            public static void Init() 
            {
                // The delegate comes from the Kelvin property spelled ToCelcius. Renaming that
                // property means changing this call too.
                UnitConverter.RegisterConversion((int)PropertiesId.TemperatureK, (int)PropertiesId.TemperatureDegree, Kelvin.ToCelcius); 
                UnitConverter.RegisterConversion((int)PropertiesId.TemperatureK, (int)PropertiesId.TemperatureF, Kelvin.ToFahrenheit); 
                UnitConverter.RegisterConversion((int)PropertiesId.TemperatureDegree, (int)PropertiesId.TemperatureK, Degree.ToKelvin); 
                UnitConverter.RegisterConversion((int)PropertiesId.TemperatureDegree, (int)PropertiesId.TemperatureF, Degree.ToFahrenheit);
                UnitConverter.RegisterConversion((int)PropertiesId.TemperatureF, (int)PropertiesId.TemperatureK, Fahrenheit.ToKelvin);
                UnitConverter.RegisterConversion((int)PropertiesId.TemperatureF, (int)PropertiesId.TemperatureDegree, Fahrenheit.ToDegree);
            }
            /// <summary>
            /// Kelvin as the source unit. Both formulas subtract 273.15 first.
            /// </summary>
            public class Kelvin
            {
                /// <summary>
                /// 300 K gives 300 − 273.15 = 26.85 °C.
                /// </summary>
                public static Func<double, double> ToCelcius => x => x - 273.15;
                /// <summary>
                /// The left-to-right order keeps this in floating point: (x − 273.15) × 9 is a
                /// double before the division by 5. Writing 9 / 5 first would be integer division
                /// and give 1. For example, 300 K gives 26.85 × 9 = 241.65, / 5 = 48.33, + 32 =
                /// 80.33 °F.
                /// </summary>
                public static Func<double, double> ToFahrenheit => x => ((x - 273.15) * 9 / 5) + 32;

            }
            /// <summary>
            /// Celsius as the source unit, registered under PropertiesId.TemperatureDegree.
            /// </summary>
            public class Degree
            {
                /// <summary>
                /// 25 °C gives 298.15 K. This is the inverse of Kelvin.ToCelcius.
                /// </summary>
                public static Func<double, double> ToKelvin => x => x + 273.15;
                /// <summary>
                /// Uses the decimal factor 1.8, so there is no integer division to worry about. For
                /// example, 100 °C gives 212 °F.
                /// </summary>
                public static Func<double, double> ToFahrenheit => x => (x * 1.8) + 32;
            }
            /// <summary>
            /// Fahrenheit as the source unit. ToKelvin is built on ToDegree, so any change to the
            /// Celsius formula also changes the kelvin result.
            /// </summary>
            public class Fahrenheit
            {
                /// <summary>
                /// Reads the ToDegree property, then invokes it, then adds the offset. For example,
                /// 212 °F gives 100 °C, then 373.15 K.
                /// </summary>
                public static Func<double, double> ToKelvin => x => ToDegree(x) + 273.15;
                /// <summary>
                /// As in Kelvin.ToFahrenheit, the subtraction and the multiplication by 5 produce a
                /// double before / 9, so the division is not integer. For example, 212 °F gives 180
                /// × 5 = 900, / 9 = 100 °C.
                /// </summary>
                public static Func<double, double> ToDegree => x => (x - 32) * 5 / 9;
            }
        }

        /// <summary>
        /// Time conversions between seconds, minutes, hours and days. Each one builds a TimeSpan
        /// from the input with the statically imported TimeSpan.FromX methods and reads the
        /// matching Total property. A value outside TimeSpan's range raises an OverflowException,
        /// and NaN raises an ArgumentException, instead of returning a number.
        /// </summary>
        public static class Time
        {
            /// <summary>
            /// Registers all 12 ordered pairs of the four time units. Each delegate comes from the
            /// class of its source unit.
            /// </summary>
            public static void Init()
            {
                // Seconds.ToMinutes is passed as the delegate returned by its property getter, in
                // the same way as the pressure registrations.
                UnitConverter.RegisterConversion((int)PropertiesId.TimeS, (int)PropertiesId.TimeMin, Seconds.ToMinutes);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeS, (int)PropertiesId.TimeH, Seconds.ToHours);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeS, (int)PropertiesId.TimeD, Seconds.ToDays);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeMin, (int)PropertiesId.TimeS, Minutes.ToSeconds);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeMin, (int)PropertiesId.TimeH, Minutes.ToHours);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeMin, (int)PropertiesId.TimeD, Minutes.ToDays);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeH, (int)PropertiesId.TimeS, Hours.ToSeconds);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeH, (int)PropertiesId.TimeMin, Hours.ToMinutes);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeH, (int)PropertiesId.TimeD, Hours.ToDays);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeD, (int)PropertiesId.TimeS, Days.ToSeconds);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeD, (int)PropertiesId.TimeMin, Days.ToMinutes);
                UnitConverter.RegisterConversion((int)PropertiesId.TimeD, (int)PropertiesId.TimeH, Days.ToHours);
            }
            /// <summary>
            /// Seconds as the source unit. Every member goes through FromSeconds, so the input is
            /// limited to what a TimeSpan can hold.
            /// </summary>
            public class Seconds
            {
                /// <summary>
                /// 90 s: FromSeconds(90).TotalMinutes = 1.5.
                /// </summary>
                public static Func<double, double> ToMinutes => x => FromSeconds(x).TotalMinutes;
                public static Func<double, double> ToHours => x => FromSeconds(x).TotalHours;
                /// <summary>
                /// 86400 s gives 1 day.
                /// </summary>
                public static Func<double, double> ToDays => x => FromSeconds(x).TotalDays;
            }
            /// <summary>
            /// Minutes as the source unit, built on FromMinutes.
            /// </summary>
            public class Minutes
            {
                /// <summary>
                /// 2.5 min gives 150 s.
                /// </summary>
                public static Func<double, double> ToSeconds => x => FromMinutes(x).TotalSeconds;
                public static Func<double, double> ToHours => x => FromMinutes(x).TotalHours;
                public static Func<double, double> ToDays => x => FromMinutes(x).TotalDays;
            }
            /// <summary>
            /// Hours as the source unit, built on FromHours.
            /// </summary>
            public class Hours
            {
                public static Func<double, double> ToSeconds => x => FromHours(x).TotalSeconds;
                public static Func<double, double> ToMinutes => x => FromHours(x).TotalMinutes;
                /// <summary>
                /// 36 h gives 1.5 days.
                /// </summary>
                public static Func<double, double> ToDays => x => FromHours(x).TotalDays;
            }
            /// <summary>
            /// Days as the source unit, built on FromDays. Large day counts reach TimeSpan's limit
            /// sooner than the same span given in smaller units would.
            /// </summary>
            public class Days
            {
                /// <summary>
                /// 2 days gives 172800 s.
                /// </summary>
                public static Func<double, double> ToSeconds => x => FromDays(x).TotalSeconds;
                public static Func<double, double> ToMinutes => x => FromDays(x).TotalMinutes;
                /// <summary>
                /// 0.5 days gives 12 hours.
                /// </summary>
                public static Func<double, double> ToHours => x => FromDays(x).TotalHours;
            }
        }
    }
}
