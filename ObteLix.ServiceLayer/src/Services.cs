/*
 * Declares the shared enums for chamber identity, calculation method, chamber grouping and
 * measurement trigger. It also declares read-only indexed interfaces for dose, normalized dose,
 * rate and normalized rate, and IRaw, which exposes FramesRow objects by index together with a
 * frame count.
 */
using ObteLix.ServiceLayer;

namespace ObteLix.ServiceLayer
{
	public enum Chamber
	{
		Constancy=0,
		Xn2=1,
		Xn1=2,
		Y2=3,
		Y1=4,
		Yn2=5,
		Yn1=6,
		Cax=7,
		X1=8,
		X2=9
	}

	public enum CalculationMethods
	{
		IEC=0,
		Varian=1,
		Siemens=2
	}

	public enum ChamberCombinations
	{
		Inner=0,
		Outer=1,
		All=2
	}

	public enum MeasurementTriggers
	{
		Manual=0,
		Threshold=1,
		TimeLimit=2
	}

    public interface IDose
    {
        double this[int i]{get;}
    }
    public interface INormalizedDose
    {
        double this[int i]{get;}
    }
    public interface INormalizedRate
    {
        double this[int i]{get;}
    }
    public interface IRate
    {
        double this[int i]{get;}

    }
    public interface IRaw
    {
        FramesRow this[int i]{get;}

        int FrameCount{get;}
    }
	}
