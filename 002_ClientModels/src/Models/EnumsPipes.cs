/*
 * Enumerations for pipe records: pipe types in three variants, pipe material, usage, visual check
 * results, leak measurement and operation mode. Most begin with notSelected, so a field left at
 * its default value of zero reads as notSelected. PipeTypes and PipeTypesTRWI list the same
 * members in the same order, so their integer values match one to one.
 */
using Tools.Helper;

namespace ClientModels.Models
{
    public enum PipeTypes
    {
        notSelected,
        Verbrauchsleitung,
        Verteilungsleitung,
        Anschlussleitung,
        Steigleitung
    }

    public enum PipeTypesTRWI
    {
        notSelected,
        Verbrauchsleitung,
        Verteilungsleitung,
        Anschlussleitung,
        Steigleitung
    }

    public enum PipeTypesTRF
    {
        notSelected,
        MDVersorgungsleitung,
        NDVersorgungsleitung,
        NDVerbrauchsleitung,
        NDFluessiggasleitung
    }

    public enum EnumRohrmaterial
    {
        notSelected,
        Edelstahl,
        verzinkterStahl,
        Kupfer,
        Kunststoff
    }

    public enum EnumUsage
    {
        notSelected,
        privatGenutzeAnlage,
        gewerblichGenutzteAnlage
    }

    /// <summary>
    /// This enum has no notSelected member, so a default value of zero reads as IO.
    /// </summary>
    public enum EnumSichtkontolleBaulicherZustand
    {
        IO,
        NIO
    }

    public enum EnumSichtkontolleAbspueren
    {
        notSelected,
        IO,
        NIO
    }

    public enum Leckmengenmessung
    {
        notSelected,
        unlimited,
        limited,
        notAtAll
    }

    public enum OperationModes
    {
        notSelected,
        inBetrieb,
        neuVerlegt,
        stillgelegt,
        ausserBetrieb,
        BetriebUnterbrochen
    }
}
