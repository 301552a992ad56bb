/*
 * A flow endpoint placed on a cell. Its colour comes from flowIndex, it may have a partner hole,
 * and it owns the path that Cell connection checks read. Init clears it for reuse, and SetData
 * then links it to a cell and a partner and sets up its visuals. A hole with no partner counts as
 * a dummy.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowHole : MonoBehaviour
{
		public tk2dSprite holeSprite;
		public PlaneMeshObject bgMesh;
		public tk2dTextMesh textLabel;

		[System.NonSerialized]
		public Cell cell;
		[System.NonSerialized]
		public FlowHole pairHole;
		[System.NonSerialized]
		public PuzzleData.Path path = new PuzzleData.Path();

		public Color color {
			get {
				var value = Data.Const.FlowColors[flowIndex];
				// Nudges the blue channel by dummyIndex: dummyIndex 3 adds 0.003. This keeps holes
				// with the same flowIndex from having identical colours in exact colour
				// comparisons.
				value.b += dummyIndex * 0.001f;
				return value;
			}
		}
		[System.NonSerialized]
		public int flowIndex;
		[System.NonSerialized]
		public int dummyIndex;

		public bool isDummy {
			get {
				return (null == pairHole) ? true : false;
			}
		}

		public bool IsConnected(FlowHole flowHole)
		{
				if (null == flowHole || flowIndex != flowHole.flowIndex) {
						return false;
				}
				var endcell = path.endCell;
				if (null == endcell) {
						return false;
				}
				// Connected only when this hole's path ends on the other hole's cell.
				return (endcell == flowHole.cell) ? true : false;
		}

		public void Init()
		{
				cell = null;
				pairHole = null;
				flowIndex = 0;
				dummyIndex = 0;
				bgMesh.renderer.enabled = false;
				path.Clear();
		}

		public void SetData(Cell cell, int flowIndex, FlowHole pairHole, int dummyIndex = 0)
		{
				this.cell = cell;
				this.pairHole = pairHole;
				if (null != pairHole) {
						// Makes the pairing mutual, which Cell.IsPair relies on.
						pairHole.pairHole = this;
				}
				// Sits one unit lower on z than its cell.
				transform.localPosition = cell.transform.localPosition + Vector3.back * 1f;
				transform.localScale = Vector3.one;
				this.flowIndex = flowIndex;
				this.dummyIndex = dummyIndex;

				Color value = color;
				holeSprite.color = value;
				name = "Hole " + cell.name;

				value.a = 0.3f;
				bgMesh.color = value;
		}
	
		private string FlowLabelText(int flowIndex)
		{
				Color value = color;
				// Brightness is taken from this hole's own colour, and it picks one of two text
				// prefixes; flowIndex only picks the letter, where 2 gives 'C'.
				float brightness = value.r + value.g + value.b;
				char label = (char)('A' + flowIndex);
				return (brightness > 1.5f ? "^1" : "^0") + label;
		}

		public void SetLabel(int flowIndex, bool showLabel= true)
		{
				if (null == textLabel) {
						return;
				}
				textLabel.renderer.enabled = showLabel;
				if (!showLabel) {
						return;
				}

				textLabel.text = FlowLabelText(flowIndex);
				textLabel.Commit();
		}

		public void SetLabel(List<int> listFlowIndex, bool showLabel = true)
		{
				if (null == textLabel) {
						return;
				}
				textLabel.renderer.enabled = showLabel;
				if (!showLabel) {
						return;
				}
				string text = string.Empty;
				for (int i = 0; i < listFlowIndex.Count; i++) {
						int flowIndex = listFlowIndex[i];
						// A line break goes before the third label, and with more than two labels
						// the text is scaled to 0.8.
						if (i == 2) {
								text += "\n";
						}
						text += FlowLabelText(flowIndex);
				}
				textLabel.scale = Vector3.one * ((listFlowIndex.Count > 2) ? 0.8f : 1f);
				textLabel.text = text;
				textLabel.Commit();
		}
	
		public void ShowBackground(bool show)
		{
				bgMesh.renderer.enabled = show;
		}
}
