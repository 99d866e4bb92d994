/*
 * Holds the state of a 2D CAD design: the CAD geometry, information for each loop, the port edge
 * collections, the incident port number, the material list with its selection, the current edit
 * mode, and the points and vertex and edge ids of an edit in progress. Init resets all of these to
 * empty defaults, and Copy replaces them with copies taken from another instance.
 */
using System.Collections.Generic;
using System.Diagnostics;

using OpenTK;

using IvyFEM;

namespace IvyFEMProtoApp { 
	public class CadDesign2DBase {
		public enum CadModeType {
			None,
			Move,
			Polygon,
			Circle,
			Arc,
			FillMaterial,
			Port,
			IncidentPort,
			PortNumbering,
			Erase
		};

		public CadDesign2DBase() {
			Init();
		}

		/// <summary>
		/// Lists are cleared in place rather than replaced, so references to them taken earlier
		/// stay attached to this design.
		/// </summary>
		public void Init() {
			_CadMode = CadModeType.None;

			Cad2D.Clear();

			LoopInfos.Clear();
			PortEdgeCollectionList.Clear();
			IncidentPortNo = 1;
			Materials.Clear();
			SelectedMaterialIndex = -1;

			EditPts.Clear();
			EditVertexIds.Clear();
			EditEdgeIds.Clear();
		}

		public void Copy(CadDesign2DBase src) {
			// Copying onto itself returns early, because clearing its own lists first would lose
			// the data before it is read.
			if (src == this) {
				Debug.WriteLine("Why? another me exists!");
				return;
			}

			_CadMode = src._CadMode;

			Cad2D.Copy(src.Cad2D);

			LoopInfos.Clear();
			// Loop infos, edge collections and materials are rebuilt through their copy
			// constructors, while points and ids are added element by element; OpenTK Vector2d is
			// a struct, so the points are copied as values.
			foreach (LoopInfo loopInfoSrc in src.LoopInfos) {
				LoopInfo loopInfo = new LoopInfo(loopInfoSrc);
				LoopInfos.Add(loopInfo);
			}

			PortEdgeCollectionList.Clear();
			foreach (EdgeCollection edgeCollectionSrc in src.PortEdgeCollectionList) {
				EdgeCollection edgeCollection = new EdgeCollection(edgeCollectionSrc);
				PortEdgeCollectionList.Add(edgeCollection);
			}

			IncidentPortNo = src.IncidentPortNo;

			Materials.Clear();
			foreach (MaterialInfo materialInfoSrc in src.Materials) {
				MaterialInfo materialInfo = new MaterialInfo(materialInfoSrc);
				Materials.Add(materialInfo);
			}

			SelectedMaterialIndex = src.SelectedMaterialIndex;

			EditPts.Clear();
			foreach (Vector2d pt in src.EditPts) {
				EditPts.Add(pt);
			}

			EditVertexIds.Clear();
			foreach (uint vertId in src.EditVertexIds) {
				EditVertexIds.Add(vertId);
			}

			EditEdgeIds.Clear();
			foreach (uint edgeId in src.EditEdgeIds) {
				EditEdgeIds.Add(edgeId);
			}
		}

		/// <summary>
		/// CAD
		/// </summary>
		public CadObject2DMove Cad2D { get; protected set; } = new CadObject2DMove();

		/// <summary>
		/// ループ情報リスト
		/// </summary>
		public IList<LoopInfo> LoopInfos { get; protected set; } = new List<LoopInfo>();


		/// <summary>
		/// ポートのエッジコレクションリスト
		/// </summary>
		public IList<EdgeCollection> PortEdgeCollectionList { get; protected set; } = new List<EdgeCollection>();

		/// <summary>
		/// Starts at 1, and Init resets it to 1.
		/// </summary>
		public int IncidentPortNo { get; set; } = 1;

		/// <summary>
		/// 材料情報リスト
		/// </summary>
		public IList<MaterialInfo> Materials { get; protected set; } = new List<MaterialInfo>();

		/// <summary>
		/// 選択している材料のインデックス。-1は未選択。
		/// </summary>
		public int SelectedMaterialIndex { get; set; } = -1;

		protected IList<Vector2d> EditPts = new List<Vector2d>();
		/// <summary>
		/// 編集中の有効な点リスト
		/// Move, Erase
		/// </summary>
		protected IList<uint> EditVertexIds = new List<uint>();

		/// <summary>
		/// 編集中の有効なエッジリスト
		/// Move, Erase
		/// </summary>
		protected IList<uint> EditEdgeIds = new List<uint>();

		/// <summary>
		/// Holds one of the CadModeType values and starts as None.
		/// </summary>
		protected CadModeType _CadMode = CadModeType.None;
	}
}
