/*
 * Tests in one shared game process drive camera-fitting components, a drag-scroll window, a
 * bounded queue and a UI clock through EngineHost steps and the static Screen and Time values.
 * Tests that change those statics set them back, because every test in the collection sees the
 * same state.
 */
using UnityEngine;
using Xunit;

namespace PriveLio.Tests
{
	/// Parts nothing in the game calls, kept to their rules, in this process.
	[Collection("Game in process")]
	public class UnusedPartsTests
	{
		/// <summary>
		/// Each camera test starts from a fresh camera with orthographic size 5.
		/// </summary>
		static Camera Cam(){
			var go = new GameObject("RateCam");
			var cam = go.AddComponent<Camera>();
			cam.orthographicSize = 5;
			return cam;
		}

		[Fact]
		public void OrthographicSizeGrowsOnlyOnNarrowerScreensFromItsStartSize(){
			var cam = Cam();
			Screen.width = Screen.height = 480;
			var rate = cam.gameObject.AddComponent<RateCameraOrthgraphicSize>();
			// A 480x480 screen is narrower than 3:2, so size becomes 5 * 1.5 = 7.5; a second call
			// still gives 7.5, so it scales from the start size.
			rate.UpdateResolution(3, 2);
			rate.UpdateResolution(3, 2);
			Assert.Equal(7.5f, cam.orthographicSize, 4);
			Screen.width = 960;
			rate.UpdateResolution(3, 2);
			Assert.Equal(7.5f, cam.orthographicSize, 4);
			// Restores the 480x800 screen that other tests expect.
			Screen.width = 480;
			Screen.height = 800;
			Object.Destroy(cam.gameObject);
		}

		[Fact]
		public void ViewportGetsMarginsOnTheLongSideAndNarrowsAgainEachCall(){
			Screen.width = 480;
			Screen.height = 800;
			var cam = Cam();
			var rate = cam.gameObject.AddComponent<RateCameraViewPortRect>();
			// 480x800 already is 3:5, so the full viewport stays.
			rate.UpdateResolution(3, 5);
			Assert.Equal(new Rect(0, 0, 1, 1), cam.rect);
			// 16:9 on a 0.6 screen gives height 0.6 / (16/9) = 0.3375 and y = (1 - 0.3375) / 2 =
			// 0.33125.
			rate.UpdateResolution(16, 9);
			Assert.Equal(0.33125f, cam.rect.y, 4);
			Assert.Equal(0.3375f, cam.rect.height, 4);
			cam.rect = new Rect(0, 0, 1, 1);
			rate.UpdateResolution(9, 16);
			// For 9:16, width is 0.5625 / 0.6 = 0.9375 with 0.03125 margins; the second call
			// shrinks the already narrowed rect again.
			rate.UpdateResolution(9, 16);
			Assert.Equal(0.03125f + 0.03125f * 0.9375f, cam.rect.x, 4);
			Assert.Equal(0.9375f * 0.9375f, cam.rect.width, 4);
			Assert.Equal(1f, cam.rect.height, 4);
			Object.Destroy(cam.gameObject);
		}

		[Fact]
		public void AFreeScrollWindowCoastsOnInTheDirectionOfTheFlick(){
			var cam = Cam();
			cam.transform.position = new Vector3(0, 0, -10);
			var go = new GameObject("scroll");
			go.SetActive(false);
			go.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
			var scroll = go.AddComponent<ScrollWindow2>();
			scroll.viewCamera = cam;
			scroll.itemRoot = new GameObject("itemRoot");
			scroll.scrollRange = new Rect(-100, -100, 200, 200);
			go.SetActive(true);
			// Drags right 10 pixels per 1/60 s frame, then releases.
			for (int x = 250; x <= 310; x += 10){
				EngineHost.SetMouse(new Vector3(x, 400, 0), true);
				EngineHost.Step(1 / 60f);
			}
			EngineHost.SetMouse(new Vector3(310, 400, 0), false);
			EngineHost.Step(1 / 60f);
			float released = scroll.itemRoot.transform.localPosition.x;
			Assert.True(released > 0);
			for (int i = 0; i < 10; i++) EngineHost.Step(1 / 60f);
			Assert.True(scroll.itemRoot.transform.localPosition.x > released);
			Object.Destroy(go);
			Object.Destroy(scroll.itemRoot);
			Object.Destroy(cam.gameObject);
		}

		[Fact]
		public void CircularQueueDropsTheOldestAndPopsTheNewest(){
			var q = new CircularQuene<int>(3);
			for (int i = 1; i <= 5; i++) q.Add(i);
			Assert.Equal(new[]{ 3, 4, 5 }, q);
			Assert.Equal(5, q.Pop());
			// After Pop the queue holds 3 and 4; one Add drops only one oldest item, leaving two
			// over a limit of one.
			q.MaxCount = 1;
			q.Add(6);
			Assert.Equal(new[]{ 4, 6 }, q);
		}

		[Fact]
		public void UITimeUndoesTheTimeScaleAndCapsPausedSteps(){
			try {
				tk2dUITime.Init();
				Assert.Equal(Time.maximumDeltaTime, tk2dUITime.deltaTime);
				Time.timeScale = 0.5f;
				EngineHost.Step(0.1f);
				// At timeScale 0.5 a 0.1 s step still reads 0.1, unscaled; paused, a 1 s step is
				// capped at 1/15 s.
				tk2dUITime.Update();
				Assert.Equal(0.1f, tk2dUITime.deltaTime, 4);
				Time.timeScale = 0;
				EngineHost.Step(1);
				tk2dUITime.Update();
				Assert.Equal(0.06666667f, tk2dUITime.deltaTime, 5);
			} finally { Time.timeScale = 1; }
		}
	}
}
