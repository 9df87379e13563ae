/*
 * Finds the object named ExternalGameObject and passes a greeting string to its TestComponent.
 */
using UnityEngine;

public class NonMonoBehaviour
{
	public void Test()
	{
		TestComponent testComponent = (TestComponent) GameObject.Find("ExternalGameObject").GetComponent("TestComponent");
		testComponent.Test("Hello World!");
	}
}
