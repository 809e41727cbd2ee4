/*
 * Creates a detector from a type name by reflection; it returns null when Type.GetType finds no
 * such type, and the type needs a public parameterless constructor.
 */
using System;

namespace ObteLix.Detector
{
	/// <summary>
	/// Summary description for DetectorFactory.
	/// </summary>
	public class DetectorFactory
	{
		public static DetectorBase getDetector(String fullyQualifiedClassName)
		{
			DetectorBase	detector	= null;

			Type detectorType = Type.GetType(fullyQualifiedClassName);
			if (detectorType != null)
				detector = (DetectorBase)Activator.CreateInstance(detectorType);

			return detector;
		}
	}
}
