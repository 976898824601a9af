using Project3D;
using UnityEngine;
using Xunit;

public class FieldManagerTests
{
	// The field's wait loops poll ObjectIsMove until an object set moving arrives: it moves over the
	// following frames (0.5 s at 30 frames a second), reports moving until then, and stops where it
	// was sent; a new map holds its objects still until the field loop sets UpdateFlag.
	[Fact]
	public void AnObjectSetMovingMovesOverTheFramesAndArrives()
	{
		FieldManager.Init();
		FieldManager.TransistMap(0, 0, 0, 0);
		FieldManager.ActiveFlag = true;
		FieldManager.CreateObject(1, 0, 1, 2f, 0f, 3f, 0f, 1f, 1f, 0f, 100);
		FieldManager.SetMovePos(1, 4f, 9999f, 0f, 0.5f);

		Step();
		Assert.Equal(2f, FieldManager.ObjectPosGet(1).x);
		FieldManager.UpdateFlag = true;
		int frames = 0;
		while (FieldManager.ObjectIsMove(1) && frames < 100) {
			Step();
			frames++;
			if (FieldManager.ObjectIsMove(1)) Assert.InRange(FieldManager.ObjectPosGet(1).x, 2f, 6f);
		}
		Assert.Equal(15, frames);
		Assert.Equal(new Vector3(6f, 0f, 3f), FieldManager.ObjectPosGet(1));
		FieldManager.Init();
	}

	static void Step()
	{
		Time.Advance(1f / 30f);
		FieldManager.Update();
	}
}
