// Stand-in for the device's Java EULA library that priritecEulaUnity reaches through
// AndroidJavaObject (priritec.support.kemcoeulalib: priritecEulaClass and EulaActivity; the
// registry in UnityEngine/AndroidJava.cs holds them under those names). The user's agreement is
// stored on this machine, in a file under Application.persistentDataPath that holds the version of
// the EULA agreed to. Until an agreement to the current version is stored, EulaUpCheck answers
// that the EULA must be asked. There is no screen: showEula writes the EULA to the console.
using System.IO;
using UnityEngine;

namespace EulaLibrary
{
	public class priritecEulaClass
	{
		// The version of the EULA that this build carries.
		public const string version = "1";

		public priritecEulaClass(AndroidDevice.Activity activity) { }

		internal static string agreement_path => Path.Combine(Application.persistentDataPath, "eula_agreement");

		public string EulaVerCheck() => version;

		// True while no agreement to this version is stored: the EULA is to be asked.
		public bool EulaUpCheck() => !File.Exists(agreement_path) || File.ReadAllText(agreement_path).Trim() != version;

		// The user agreed: stores the agreement to this version.
		public void EulaUpCheckOK() { File.WriteAllText(agreement_path, version); }
	}

	public class EulaActivity
	{
		public static void showEula(AndroidDevice.Activity activity)
		{
			Debug.Log("End-user licence agreement, version " + priritecEulaClass.version + ": the game may be played only by a user who agrees to it.\n"
				+ "Agree through the game's EULA question; the agreement is stored in " + priritecEulaClass.agreement_path + ".");
		}
	}
}
