/*
 * Checks the renderer test bed's layers and the opening menu's keyboard focus by swapping game
 * views and stepping frames. SwapTo builds a GameViewInit for the named controller with
 * StandardLoadingController, and each test then steps until that controller is current and loaded.
 * Layer state without accessors (per-mode depth modes, a set's layer list) is read by reflection
 * on private fields. If m_depthMode or m_layerList is renamed or retyped, these helpers fail at
 * run time, not at compile time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RenderingTests
{
	// The renderer test bed (OpeningScreenController.onAdamTestbedTapped swaps to it) sets up default_renderer.xml,
	// the dungeon's renderer, and draws two mesh renderables into its Object-1 layer.
	[Fact]
	public void TestbedLoadsTheRendererLayersAndSetsInOrder()
	{
		GameRunner.BootToOpeningScreen();
		SwapTo("MeshRedController");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MeshRedController && GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the renderer test bed");
		// A few more frames after isLoaded before the layers and meshes are inspected.
		GameRunner.Step(5);

		RenderableLayer underlay = RenderableManager.it().getLayer("Underlay");
		RenderableLayer objects = RenderableManager.it().getLayer("Object-1");
		Assert.Equal(0, underlay.getDrawOrder());
		Assert.Equal(1, objects.getDrawOrder());
		Assert.Equal(BlendMode.eBlendAlpha, underlay.getBlendMode(RenderingMode.eRenderingModeStandard));
		Assert.Equal(BlendMode.eBlendNone, objects.getBlendMode(RenderingMode.eRenderingModeStandard));
		// Depth modes are an array indexed by RenderingMode, so one layer can differ between the
		// standard and G-buffer modes; the int cast picks the entry.
		Assert.Equal(DepthMode.eDepthTest, DepthModes(underlay)[(int)RenderingMode.eRenderingModeStandard]);
		Assert.Equal(DepthMode.eDepthTestWrite, DepthModes(objects)[(int)RenderingMode.eRenderingModeGBuffer]);

		RenderableLayerSet drawAll = RenderableManager.it().getLayerSet("drawall");
		// Order matters here: the set lists the underlay before Object-1, matching draw orders 0
		// and 1.
		Assert.Equal(new RenderableLayer[] { underlay, objects }, Layers(drawAll).ToArray());

		// the test bed's two meshes are made, blank where the art isn't there
		int meshes = 0;
		// Every GameObject in the scene is matched by name, so any other object named
		// RenderableInstanceMesh would change the count.
		foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if (gameObject.name == "RenderableInstanceMesh")
			{
				++meshes;
			}
		}
		Assert.Equal(2, meshes);
	}

	// Leaving the test bed destroys its renderer (layers, sets, materials), so coming back sets it up afresh.
	[Fact]
	public void RendererIsSetUpAfreshOnReturn()
	{
		GameRunner.BootToOpeningScreen();
		SwapTo("MeshRedController");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MeshRedController && GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the renderer test bed");
		SwapTo("OpeningScreenController");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController && GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen again");
		// isActive false shows the manager was torn down on the opening screen, so the second
		// visit cannot reuse old layers.
		Assert.False(RenderableManager.isActive());

		SwapTo("MeshRedController");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is MeshRedController && GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the renderer test bed again");
		GameRunner.Step(5);
		// Exactly two layers again shows the rebuilt renderer did not add to leftover state.
		Assert.Equal(2, Layers(RenderableManager.it().getLayerSet("drawall")).Count);
		Assert.NotNull(RenderableManager.it().getMaterial(MaterialType.eMaterialMesh));
	}

	// With keys, the opening menu takes the controller focus and the down arrow moves it to the next button below.
	[Fact]
	public void DownArrowMovesTheFocusToTheNextMenuButton()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameObject.Find("playButton") != null; }, 300, "the opening menu");

		PressKey(KeyCode.DownArrow);
		GameRunner.StepUntil(delegate { return UICamera.selectedObject != null; }, 30, "the controller focus");
		Assert.Equal("playButton", UICamera.selectedObject.name);

		PressKey(KeyCode.DownArrow);
		// No StepUntil here: PressKey already steps one frame with the key down and one with it
		// up, so the move must show within those two frames.
		Assert.Equal("settingsButton", UICamera.selectedObject.name);
		Assert.Equal(UICamera.ControlScheme.Controller, UICamera.currentScheme);
	}

	static void PressKey(KeyCode key)
	{
		// Holding the key for one stepped frame gives a single press, and releasing it before the
		// next step leaves no key held for a following press.
		Input.SetKey(key, true);
		GameRunner.Step(1);
		Input.SetKey(key, false);
		GameRunner.Step(1);
	}

	static void SwapTo(string controllerName)
	{
		// The options come from the same controller name that is passed to GameViewInit.
		GameViewOptions options = GameViewOptions.optionsWithName(controllerName);
		GameControl.it().swapGameView(new GameViewInit(controllerName, "StandardLoadingController", options), 0.0f);
	}

	static DepthMode[] DepthModes(RenderableLayer layer)
	{
		// The array is a reference type, so GetValue returns the layer's own array and the test
		// reads its live values.
		return (DepthMode[])typeof(RenderableLayer).GetField("m_depthMode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(layer);
	}

	static List<RenderableLayer> Layers(RenderableLayerSet set)
	{
		return (List<RenderableLayer>)typeof(RenderableLayerSet).GetField("m_layerList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(set);
	}
}
