/*
 * Runs the board of a match-three mode. It turns drags into swaps, finds runs of three or more
 * blocks of one colour, destroys them, sets off special blocks and refills the grid. The work is
 * split across frames: Update runs one match scan, and LateUpdate then runs the refill, the touch
 * handling and the timed spawning of new blocks, in that order. These steps hand over through
 * shared flags. destroyBlocks sets _isFilling or starts special coroutines that raise
 * isSpecialActivated, updateEmptyFill drops blocks, queues new ones and sets _isPushing, and
 * updatePushBlocks clears both flags once its queue is empty so the next scan can run. Cells are
 * _tiles[column, row], with row 0 drawn at the top of the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameSystem_3Match : GameSystem_SpecialMode
{
	/// <summary>
	/// Suffixes appended to an achievement's name to build the EncryptedPlayerPrefs keys that
	/// increaseAchievement writes; AchievementNoticeKey is one key shared by every achievement.
	/// </summary>
	const string AchievementResetSuffix = "_reset";
	const string AchievementNoticeKey = "achievement_notice";
	const string AchievementFlagSuffix1 = "_flag1";
	const string AchievementFlagSuffix2 = "_flag2";
	const string AchievementFlagSuffix3 = "_flag3";
	const string AchievementCountSuffix1 = "_count1";
	const string AchievementCountSuffix2 = "_count2";
	const string AchievementCountSuffix3 = "_count3";
	/// <summary>
	/// Animator trigger fired on a special block when it goes off, followed by the state played on
	/// the description label when play begins.
	/// </summary>
	const string SpecialTrigger = "Special";
	const string DescriptAnimState = "Descript";

	/// <summary>
	/// Runs of three or more found by the latest scan in columns and in rows; updateThreeMatching
	/// clears and rebuilds both on each scan and destroys at most one group per scan.
	/// </summary>
	List<List<Block>> destroyVertical = new List<List<Block>> ();
	List<List<Block>> destroyHorizontal = new List<List<Block>> ();
	/// <summary>
	/// The run being built by checkDestroyBlock; it is shared across calls, so the scan loops clear
	/// it before each column or row and flush whatever is left when a line ends.
	/// </summary>
	List<Block> store = new List<Block> ();

	/// <summary>
	/// Grid cell (column, row) of the block picked on press, read again while dragging and on
	/// release.
	/// </summary>
	Vector2 _selectedBlock;
	/// <summary>
	/// New blocks waiting to spawn, packed as (prefab index, column, row) in x, y and z, and
	/// consumed front first by updatePushBlocks.
	/// </summary>
	List<Vector3> blocksQueue = new List<Vector3> ();
	/// <summary>
	/// Seconds gathered since the last spawn; reset after each spawn and when the queue drains.
	/// </summary>
	float blockTimer;

	void Start()
	{
		base.Start ();
	}

	/// <summary>
	/// Maps grid cell (x, y) to a local position on the board. Each cell steps one tile size plus
	/// one margin from the board's left or bottom edge, shifted by the padding and half a tile so
	/// the point is the cell's centre. A cell outside the grid gives (0, 0). Example: tile width
	/// 100, margin 10, padding 20, board at x 0 and 1000 wide, x = 2 gives 200 - 500 + 50 + 20 + 20
	/// = -210.
	/// </summary>
	public override Vector2 tilePos(int x, int y)
	{
		if (x >= (int)_tilesNum.x || x < 0 || y >= (int)_tilesNum.y || y < 0)
			return new Vector2 (0, 0);

		Transform board = LM.uiElms._board.transform;
		float boardWidth = LM.uiElms._board.GetComponent<UITexture> ().width;
		float boardHeight = LM.uiElms._board.GetComponent<UITexture> ().height;

		float px = x * _tileSize.x + board.localPosition.x - boardWidth / 2f + _tileSize.x / 2f + _boardPadding.x + _tilesMargin.x * x;
		// Rows are counted from the bottom as (_tilesNum.y - y - 1), so with 8 rows y = 0 takes 7
		// steps and sits highest on screen.
		float py = (_tilesNum.y - y - 1f) * _tileSize.y + board.localPosition.y - boardHeight / 2f + _tileSize.y / 2f + _boardPadding.y + _tilesMargin.y * (_tilesNum.y - y - 1f);

		return new Vector2 (px, py);
	}

	/// <summary>
	/// Scans one cell of a row or column and extends the current run in store. A run of 3 or more
	/// is copied into runs when it ends. The return value is the colour the next cell is compared
	/// with. A DIRTY or FIXED cell ends the run and returns BLUE as a fresh seed colour. An empty
	/// or busy cell drops the run and returns NONE.
	/// </summary>
	MainGameSystem.CommonBlock checkDestroyBlock(MainGameSystem.CommonBlock type, List<List<Block>> runs, int i, int j)
	{
		// The returned NONE becomes the next cell's comparison colour, so a new run starts after
		// this gap.
		if (_tiles[i, j] == null || _tiles[i, j].isBusy) {
			store.Clear();
			return MainGameSystem.CommonBlock.NONE;
		}

		// A colour change flushes the finished run and reseeds it with this cell. Trace R, R, R,
		// G: the first R differs from the seed and starts [R], the next two grow it to three, and
		// G copies those three into runs and restarts the store with [G].
		if (_tiles[i, j]._type != type) {
			// DIRTY and FIXED cells return before store.Add, so slimed blocks and specials already
			// firing break a line even inside a stretch of one colour.
			if (_tiles[i, j]._closedType == MainGameSystem.ClosedBlock.DIRTY ||
				_tiles[i, j]._closedType == MainGameSystem.ClosedBlock.FIXED) {
				if (store.Count >= 3)
					runs.Add(new List<Block>(store));
				store.Clear();
				return MainGameSystem.CommonBlock.BLUE;
			} else {
				if (store.Count >= 3)
					runs.Add(new List<Block>(store));
				type = _tiles[i, j]._type;
				store.Clear();
			}
		} else {
			if (_tiles[i, j]._closedType == MainGameSystem.ClosedBlock.DIRTY ||
				_tiles[i, j]._closedType == MainGameSystem.ClosedBlock.FIXED) {
				if (store.Count >= 3)
					runs.Add(new List<Block>(store));
				store.Clear();
				return MainGameSystem.CommonBlock.BLUE;
			}
		}

		// CHAINED blocks pass every check above and so can join a run.
		store.Add(_tiles[i, j]);

		return type;
	}

	/// <summary>
	/// Returns the first run in runs that holds b, or null when none does; updateThreeMatching uses
	/// it to find a horizontal run crossing the first vertical one.
	/// </summary>
	List<Block> findDestroyBlockInList(List<List<Block>> runs, Block b)
	{
		foreach (var e in runs) {
			foreach (var o in e) {
				if (o == b)
					return e;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first block of v that also appears in h, or null when they share none.
	/// </summary>
	Block findCrossBlock(List<Block> v, List<Block> h)
	{
		foreach (Block v_e in v) {
			foreach (Block h_e in h) {
				if (v_e == h_e)
					return v_e;
			}
		}

		return null;
	}
		
	/// <summary>
	/// With isRow true this returns a whole row, otherwise a whole column. FIXED blocks are left out,
	/// so specials that are already firing are not hit again.
	/// </summary>
	List<Block> findBlockLine(int line, bool isRow)
	{
		List<Block> blocks = new List<Block> ();

		if (isRow) {
			// _tiles is indexed [column, row], so a row walks the first index with line fixed as
			// the row, and a column walks the second.
			for (int i = 0; i < _tilesNum.x; ++i) {
				if (_tiles[i, line] != null && _tiles[i, line]._closedType != MainGameSystem.ClosedBlock.FIXED)
					blocks.Add (_tiles [i, line]);
			}
		} else {
			for (int i = 0; i < _tilesNum.y; ++i) {
				if (_tiles[line, i] != null && _tiles[line, i]._closedType != MainGameSystem.ClosedBlock.FIXED)
					blocks.Add (_tiles [line, i]);
			}
		}

		return blocks;
	}

	/// <summary>
	/// Swaps two blocks and starts the special combination when special blocks meet
	/// </summary>
	/// <param name="i">The index i.</param>
	/// <param name="j">The index j.</param>
	/// <param name="ti">Touched i.</param>
	/// <param name="tj">Touched j.</param>
	void swapBlock(int i, int j, int ti, int tj)
	{
		// Input is locked and the state set to GAME_BUSY so updateThreeMatching scans once the
		// moves finish; decreaseTurn is called for every swap, before any match is known.
		_playerAction = MainGameSystem.PlayerActions.WAITING;
		_gameState = MainGameSystem.GameState.GAME_BUSY;

		decreaseTurn ();

		// Unity runs a started coroutine up to its first yield before StartCoroutine returns, so
		// the combination reads both blocks' board positions and builds its blast lists before the
		// array swap below moves them. A 5-match block swapped with a plain block also takes this
		// path.
		if (_tiles [ti, tj]._specialType != MainGameSystem.SpecialBlock.NONE &&
			_tiles [i, j]._specialType != MainGameSystem.SpecialBlock.NONE) {
			StartCoroutine (ActivateSpecialCombinations (_tiles[ti, tj], _tiles[i, j]));
		} else if (_tiles [ti, tj]._specialType == MainGameSystem.SpecialBlock.MATCHED_5 ||
			_tiles [i, j]._specialType == MainGameSystem.SpecialBlock.MATCHED_5) {
			StartCoroutine (ActivateSpecialCombinations (_tiles[ti, tj], _tiles[i, j]));
		}

		// After the exchange each block's _posInBoard is rewritten to its new cell, keeping grid
		// index and block in step for later scans and blasts.
		var tmp = _tiles[ti, tj];
		_tiles[ti, tj] = _tiles[i, j];
		_tiles[i, j] = tmp;

		_tiles [ti, tj]._posInBoard = new Vector2 (ti, tj);
		_tiles [i, j]._posInBoard = new Vector2 (i, j);
		// When a combination has just started, isSpecialActivated is already true, so both moves
		// get false as their last argument.
		_tiles [ti, tj].moveTo (tilePos (ti, tj), false, 0.3f, !isSpecialActivated);
		_tiles [i, j].moveTo (tilePos (i, j), false, 0.3f, !isSpecialActivated);
	}

	/// <summary>
	/// Adds step to the achievement counter and flags the goal when one of its goals is reached.
	/// </summary>
	void increaseAchievement(GPGSIds.Achievement achievement, int step)
	{
		// Any of the three goals that this step carries the count past causes the reset key to be
		// set to 0 and the shared notice key to 1. Example: goals 10, 50 and 100, stored count 9,
		// step 2: 9 < 10 and 11 >= 10, so both keys are written. The three flags are then set to 1
		// and the three counters each grow by 1, not by step.
		string key = achievement.ToString ();
		int missionCount = EncryptedPlayerPrefs.GetInt (key, 0);

		if ((missionCount < GPGSIds.goals[achievement][0] && missionCount + step >= GPGSIds.goals[achievement][0]) ||
			(missionCount < GPGSIds.goals[achievement][1] && missionCount + step >= GPGSIds.goals[achievement][1]) ||
			(missionCount < GPGSIds.goals[achievement][2] && missionCount + step >= GPGSIds.goals[achievement][2])) {
			EncryptedPlayerPrefs.SetInt (key + AchievementResetSuffix, 0);
			EncryptedPlayerPrefs.SetInt (AchievementNoticeKey, 1);
		}

		EncryptedPlayerPrefs.SetInt (key, missionCount + step);
		EncryptedPlayerPrefs.SetInt (key + AchievementFlagSuffix1, 1);
		EncryptedPlayerPrefs.SetInt (key + AchievementFlagSuffix2, 1);
		EncryptedPlayerPrefs.SetInt (key + AchievementFlagSuffix3, 1);
		EncryptedPlayerPrefs.SetInt (key + AchievementCountSuffix1, EncryptedPlayerPrefs.GetInt (key + AchievementCountSuffix1, 0) + 1);
		EncryptedPlayerPrefs.SetInt (key + AchievementCountSuffix2, EncryptedPlayerPrefs.GetInt (key + AchievementCountSuffix2, 0) + 1);
		EncryptedPlayerPrefs.SetInt (key + AchievementCountSuffix3, EncryptedPlayerPrefs.GetInt (key + AchievementCountSuffix3, 0) + 1);
	}

	/// <summary>
	/// Sets off one special block reached by a match or blast. It adds 500 to missionRecord, raises
	/// isSpecialActivated so matching and refilling stop, and marks the block busy and FIXED so
	/// findBlockLine leaves it out and destroyBlocks skips it. A 5-match block clears one colour
	/// picked from a neighbour; a line or cross block clears its row, column or both after a 0.5
	/// second wait.
	/// </summary>
	IEnumerator ActivateSpecialBlock(Block specBlock)
	{
		missionRecord += 500;
		isSpecialActivated = true;

		specBlock.isBusy = true;
		MainGameSystem.SpecialBlock specialType = specBlock._specialType;
		specBlock._closedType = MainGameSystem.ClosedBlock.FIXED;
		specBlock.GetComponent<Animator> ().SetInteger ("Count", 0);
		specBlock.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

		List<Block> destroy = new List<Block> ();

		if (specialType == MainGameSystem.SpecialBlock.MATCHED_5) {
			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE, 1);

			// Neighbours are gathered left, right, above, below; cells off the grid or empty are
			// left out, and that order decides which free neighbour wins.
			int x = (int)specBlock._posInBoard.x;
			int y = (int)specBlock._posInBoard.y;
			List<Block> nearBlocks = new List<Block> ();

			if (x > 0 && _tiles [x - 1, y] != null)
				nearBlocks.Add (_tiles [x - 1, y]);
			if (x < _tilesNum.x - 1 && _tiles [x + 1, y] != null)
				nearBlocks.Add (_tiles [x + 1, y]);
			if (y > 0 && _tiles [x, y - 1] != null)
				nearBlocks.Add (_tiles [x, y - 1]);
			if (y < _tilesNum.y - 1 && _tiles [x, y + 1] != null)
				nearBlocks.Add (_tiles [x, y + 1]);

			// The first free neighbour gives the colour to destroy
			Block target = null;
			foreach (var near in nearBlocks) {
				if (near._closedType == MainGameSystem.ClosedBlock.NONE) {
					target = near;
					break;
				}
			}

			// When no neighbour has _closedType NONE, the coroutine ends here and nothing is
			// destroyed.
			if (target == null)
				yield break;

			List<Block> sameBlocks;

			// A plain neighbour gives its colour. A neighbour with _type NONE, which
			// createSpecialBlock gives to 5-match blocks, sends GetAllBlocksOfType the same NONE
			// query the two-5-match combination uses. Any other special neighbour fires its own
			// line or cross first, and then its colour is swept.
			if (target._specialType == MainGameSystem.SpecialBlock.NONE) {
				sameBlocks = findBlocksOfType (target._type);
			} else if (target._type == MainGameSystem.CommonBlock.NONE) {
				sameBlocks = GetAllBlocksOfType (MainGameSystem.CommonBlock.NONE, false);
			} else {
				sameBlocks = findBlocksOfType (target._type);
				// Busy and FIXED keep the partner out of its own line list and make destroyBlocks
				// skip it in both lists, so it is not set off a second time.
				target.isBusy = true;
				target._closedType = MainGameSystem.ClosedBlock.FIXED;
				target.GetComponent<Animator> ().SetInteger ("Count", 0);
				target.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

				if (target._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR) {
					destroy = findBlockLine ((int)target._posInBoard.y, true);
				} else if (target._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER) {
					destroy = findBlockLine ((int)target._posInBoard.x, false);
				} else if (target._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS) {
					List<Block> column = findBlockLine ((int)target._posInBoard.x, false);
					List<Block> row = findBlockLine ((int)target._posInBoard.y, true);
					destroy = new List<Block> (column.Count + row.Count);
					destroy.AddRange (column);
					destroy.AddRange (row);
					destroy = destroy.Distinct ().ToList ();
				}

				yield return new WaitForSeconds (0.5f);

				GenerateBlockExplosion (target, target._specialType);
				// Blasts pass useMoreMatch false and no focus, so destroyBlocks creates no new
				// special and the MATCHED_4_HOR argument has no effect; the final array lists the
				// blocks flagged with denySpecialActivation if this blast reaches further
				// specials.
				destroyBlocks (destroy, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { target });
			}

			GenerateBlockSparkling (specBlock, sameBlocks);
			destroyBlocks (sameBlocks, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { target, specBlock });
		} else {
			// Line and cross blocks share one path: pick the row, the column or both through the
			// block, wait 0.5 seconds after the trigger, then draw the orbs and destroy.
			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, 1);

			if (specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR) {
				destroy = findBlockLine ((int)specBlock._posInBoard.y, true);
			} else if (specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER) {
				destroy = findBlockLine ((int)specBlock._posInBoard.x, false);
			} else if (specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS) {
				List<Block> column = findBlockLine ((int)specBlock._posInBoard.x, false);
				List<Block> row = findBlockLine ((int)specBlock._posInBoard.y, true);
				destroy = new List<Block> (column.Count + row.Count);
				destroy.AddRange (column);
				destroy.AddRange (row);
				destroy = destroy.Distinct ().ToList ();
			}

			yield return new WaitForSeconds (0.5f);

			GenerateBlockExplosion (specBlock, specialType);
			destroyBlocks (destroy, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { specBlock });
		}
	}

	/// <summary>
	/// Resolves a swap between two specials, or between a 5-match block and any block. Both blocks
	/// are marked busy so destroyBlocks skips them, and isSpecialActivated halts matching. The four
	/// line and cross pairings each blast a set of lines around one cell; the 5-match cases sweep a
	/// colour or take the whole board. Every path waits 0.5 seconds before destroying, and every
	/// call adds 1 to the combo achievement at the end.
	/// </summary>
	IEnumerator ActivateSpecialCombinations(Block first, Block second)
	{
		missionRecord += 1000;

		// These positions are read before swapBlock exchanges the blocks, so first and its
		// coordinates belong to the cell dragged onto, and second to the cell the drag began in.
		int firstX = (int)first._posInBoard.x;
		int firstY = (int)first._posInBoard.y;
		int secondX = (int)second._posInBoard.x;
		int secondY = (int)second._posInBoard.y;

		first.isBusy = true;
		second.isBusy = true;
		isSpecialActivated = true;

		first.GetComponent<Animator> ().SetInteger ("Count", 0);
		second.GetComponent<Animator> ().SetInteger ("Count", 0);

		// Two line blocks: row and column through the first block
		if ((first._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR || first._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER) &&
			(second._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR || second._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER)) {
			// Two line blocks blast the row and column through firstX, firstY, the cell dragged
			// onto; the explosion is drawn on whichever block holds that cell after the swap.
			first._closedType = MainGameSystem.ClosedBlock.FIXED;
			second._closedType = MainGameSystem.ClosedBlock.FIXED;
			first.GetComponent<Animator> ().SetTrigger (SpecialTrigger);
			second.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

			List<Block> column = findBlockLine (firstX, false);
			List<Block> row = findBlockLine (firstY, true);
			List<Block> destroy = new List<Block> (column.Count + row.Count);
			destroy.AddRange (column);
			destroy.AddRange (row);
			destroy = destroy.Distinct ().ToList ();

			yield return new WaitForSeconds (0.5f);

			GenerateBlockExplosion (_tiles [firstX, firstY], MainGameSystem.SpecialBlock.MATCHED_CROSS);
			destroyBlocks (destroy, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { first, second });

			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, 2);
		}

		// Cross and horizontal: three rows and the column
		if ((first._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS && second._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR) ||
			(second._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS && first._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR)) {
			first._closedType = MainGameSystem.ClosedBlock.FIXED;
			second._closedType = MainGameSystem.ClosedBlock.FIXED;
			first.GetComponent<Animator> ().SetTrigger (SpecialTrigger);
			second.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

			List<Block> rowAbove = new List<Block> ();
			List<Block> rowBelow = new List<Block> ();

			// The neighbour rows take their index from the neighbour block's own _posInBoard,
			// which equals secondY - 1 or secondY + 1 while positions are in step; on the top or
			// bottom edge the missing row stays an empty list.
			if (secondY > 0)
				rowAbove = findBlockLine ((int)_tiles [secondX, secondY - 1]._posInBoard.y, true);
			if (secondY < _tilesNum.y - 1)
				rowBelow = findBlockLine ((int)_tiles [secondX, secondY + 1]._posInBoard.y, true);

			List<Block> column = findBlockLine (secondX, false);
			List<Block> row = findBlockLine (secondY, true);
			List<Block> center = new List<Block> (column.Count + row.Count);
			center.AddRange (column);
			center.AddRange (row);
			center = center.Distinct ().ToList ();

			yield return new WaitForSeconds (0.5f);

			Block[] specials = new Block[] { first, second };

			// Empty lists are skipped, so no orb is drawn for a row that lies off the board.
			if (rowAbove.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY - 1], MainGameSystem.SpecialBlock.MATCHED_4_HOR);
				destroyBlocks (rowAbove, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (rowBelow.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY + 1], MainGameSystem.SpecialBlock.MATCHED_4_HOR);
				destroyBlocks (rowBelow, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (center.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY], MainGameSystem.SpecialBlock.MATCHED_CROSS);
				destroyBlocks (center, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}

			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, 2);
		}

		// Cross and vertical: three columns and the row
		if ((first._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS && second._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER) ||
			(second._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS && first._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER)) {
			first._closedType = MainGameSystem.ClosedBlock.FIXED;
			second._closedType = MainGameSystem.ClosedBlock.FIXED;
			first.GetComponent<Animator> ().SetTrigger (SpecialTrigger);
			second.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

			List<Block> columnLeft = new List<Block> ();
			List<Block> columnRight = new List<Block> ();

			// Left and right columns mirror the neighbour rows of the branch above, read from the
			// neighbour blocks' x positions; a missing edge column stays empty.
			if (secondX > 0)
				columnLeft = findBlockLine ((int)_tiles [secondX - 1, secondY]._posInBoard.x, false);
			if (secondX < _tilesNum.x - 1)
				columnRight = findBlockLine ((int)_tiles [secondX + 1, secondY]._posInBoard.x, false);

			List<Block> column = findBlockLine (secondX, false);
			List<Block> row = findBlockLine (secondY, true);
			List<Block> center = new List<Block> (column.Count + row.Count);
			center.AddRange (column);
			center.AddRange (row);
			center = center.Distinct ().ToList ();

			yield return new WaitForSeconds (0.5f);

			Block[] specials = new Block[] { first, second };

			if (columnLeft.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX - 1, secondY], MainGameSystem.SpecialBlock.MATCHED_4_VER);
				destroyBlocks (columnLeft, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (columnRight.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX + 1, secondY], MainGameSystem.SpecialBlock.MATCHED_4_VER);
				destroyBlocks (columnRight, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (center.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY], MainGameSystem.SpecialBlock.MATCHED_CROSS);
				destroyBlocks (center, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}

			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, 2);
		}

		// Two crosses: three rows and three columns
		if (first._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS && second._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS) {
			first._closedType = MainGameSystem.ClosedBlock.FIXED;
			second._closedType = MainGameSystem.ClosedBlock.FIXED;
			first.GetComponent<Animator> ().SetTrigger (SpecialTrigger);
			second.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

			// All five lines are centred on secondX, secondY, the cell where the drag began.
			List<Block> rowAbove = new List<Block> ();
			List<Block> rowBelow = new List<Block> ();
			List<Block> columnLeft = new List<Block> ();
			List<Block> columnRight = new List<Block> ();

			if (secondY > 0)
				rowAbove = findBlockLine ((int)_tiles [secondX, secondY - 1]._posInBoard.y, true);
			if (secondY < _tilesNum.y - 1)
				rowBelow = findBlockLine ((int)_tiles [secondX, secondY + 1]._posInBoard.y, true);
			if (secondX > 0)
				columnLeft = findBlockLine ((int)_tiles [secondX - 1, secondY]._posInBoard.x, false);
			if (secondX < _tilesNum.x - 1)
				columnRight = findBlockLine ((int)_tiles [secondX + 1, secondY]._posInBoard.x, false);

			List<Block> column = findBlockLine (secondX, false);
			List<Block> row = findBlockLine (secondY, true);
			List<Block> center = new List<Block> (column.Count + row.Count);
			center.AddRange (column);
			center.AddRange (row);
			center = center.Distinct ().ToList ();

			yield return new WaitForSeconds (0.5f);

			Block[] specials = new Block[] { first, second };

			if (rowAbove.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY - 1], MainGameSystem.SpecialBlock.MATCHED_4_HOR);
				destroyBlocks (rowAbove, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (rowBelow.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY + 1], MainGameSystem.SpecialBlock.MATCHED_4_HOR);
				destroyBlocks (rowBelow, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (columnLeft.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX - 1, secondY], MainGameSystem.SpecialBlock.MATCHED_4_VER);
				destroyBlocks (columnLeft, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (columnRight.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX + 1, secondY], MainGameSystem.SpecialBlock.MATCHED_4_VER);
				destroyBlocks (columnRight, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, specials);
			}
			if (center.Count > 0) {
				GenerateBlockExplosion (_tiles [secondX, secondY], MainGameSystem.SpecialBlock.MATCHED_CROSS);
				destroyBlocks (center, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { first, second });
			}

			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, 2);
		}

		bool firstIsMatched5 = first._specialType == MainGameSystem.SpecialBlock.MATCHED_5;
		bool secondIsMatched5 = second._specialType == MainGameSystem.SpecialBlock.MATCHED_5;

		if (firstIsMatched5 != secondIsMatched5) {
			// One 5-match block: destroy all blocks of the other block's colour
			first.isBusy = false;
			second.isBusy = false;

			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE, 1);

			// The pair is reordered so first is the partner and second the 5-match block,
			// whichever way the swap went.
			if (first._specialType == MainGameSystem.SpecialBlock.MATCHED_5) {
				var tmp = first;
				first = second;
				second = tmp;
			}

			// A special partner fires its own line or cross before the colour sweep, so this path
			// waits 0.5 seconds twice.
			if (first._specialType != MainGameSystem.SpecialBlock.NONE) {
				first.isBusy = true;
				// The 5-match block may lie on the partner's blast; busy, it is not set off by it.
				second.isBusy = true;
				first._closedType = MainGameSystem.ClosedBlock.FIXED;
				first.GetComponent<Animator> ().SetInteger ("Count", 0);
				first.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

				List<Block> destroy = new List<Block> ();

				if (first._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR) {
					destroy = findBlockLine ((int)first._posInBoard.y, true);
				} else if (first._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER) {
					destroy = findBlockLine ((int)first._posInBoard.x, false);
				} else if (first._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS) {
					List<Block> column = findBlockLine ((int)first._posInBoard.x, false);
					List<Block> row = findBlockLine ((int)first._posInBoard.y, true);
					destroy = new List<Block> (column.Count + row.Count);
					destroy.AddRange (column);
					destroy.AddRange (row);
					destroy = destroy.Distinct ().ToList ();
				}

				yield return new WaitForSeconds (0.5f);

				GenerateBlockExplosion (first, first._specialType);
				destroyBlocks (destroy, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { first });

				increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, 1);
			}

			second.isBusy = true;
			second.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

			// With a special partner this runs after the first wait, so the sweep sees the board
			// as it stands then.
			List<Block> sameBlocks = findBlocksOfType (first._type);

			yield return new WaitForSeconds (0.5f);

			GenerateBlockSparkling (second, sameBlocks);
			destroyBlocks (sameBlocks, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { first, second });
		} else if (firstIsMatched5 && secondIsMatched5) {
			// Two 5-match blocks: destroy every block
			first.GetComponent<Animator> ().SetTrigger (SpecialTrigger);
			second.GetComponent<Animator> ().SetTrigger (SpecialTrigger);

			increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE, 2);

			List<Block> allBlocks = GetAllBlocksOfType (MainGameSystem.CommonBlock.NONE, false);

			yield return new WaitForSeconds (0.5f);

			GenerateBlockSparkling (second, allBlocks);
			destroyBlocks (allBlocks, null, false, MainGameSystem.SpecialBlock.MATCHED_4_HOR, new Block[] { first, second });
		}

		increaseAchievement (GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER, 1);
	}

	/// <summary>
	/// Create the special block, which is 4 in a row or 5 in a row
	/// </summary>
	/// <param name="t">Type of the special block</param>
	/// <param name="b">Last touched block</param>
	void createSpecialBlock(MainGameSystem.SpecialBlock t, Block b)
	{
		LM.PlaySingleShot (LM.levelData.specBlockActivate);

		GameObject go = null;

		string suffix = "";

		if (t == MainGameSystem.SpecialBlock.MATCHED_4_HOR) {
			go = Instantiate (LM.levelData.match4_Hor_BlockPrefab);
			suffix = "_hor";
		} else if (t == MainGameSystem.SpecialBlock.MATCHED_4_VER) {
			go = Instantiate (LM.levelData.match4_Ver_BlockPrefab);
			suffix = "_ver";
		} else if (t == MainGameSystem.SpecialBlock.MATCHED_5) {
			go = Instantiate (LM.levelData.match5_BlockPrefab);
		} else if (t == MainGameSystem.SpecialBlock.MATCHED_CROSS) {
			go = Instantiate (LM.levelData.match5_Cross_BlockPrefab);
			suffix = "_cross";
		}

		go.transform.parent = LM.uiElms._panel.transform;
		go.transform.localScale = new Vector2 (1, 1);

		go.transform.localPosition = b.transform.localPosition;
		Block blockScript = go.GetComponent<Block> ();

		//insert new special block where block clicked
		blockScript._posInBoard = b._posInBoard;
		// 5-match blocks get _type NONE, which is how ActivateSpecialBlock recognises a 5-match
		// neighbour; the other specials keep the matched colour.
		blockScript._type = t == MainGameSystem.SpecialBlock.MATCHED_5 ? MainGameSystem.CommonBlock.NONE : b._type;

		// The new block overwrites the focus cell in _tiles, so the refill sees that cell as
		// filled and leaves it alone.
		_tiles[(int)blockScript._posInBoard.x, (int)blockScript._posInBoard.y] = blockScript;

		UISprite us = blockScript.GetComponent<UISprite> ();

		if (t != MainGameSystem.SpecialBlock.MATCHED_5)
			us.spriteName = "Block" + b._type.ToString ().ToLower () + "_light" + suffix;

		us.width = (int)_tileSize.x;
		us.height = (int)_tileSize.y;
	}

	/// <summary>
	/// Destroys the blocks, fills the power gauges and creates a special block when more than 3 matched
	/// </summary>
	/// <returns>count of blocks</returns>
	/// <param name="v">list of blocks to destroy</param>
	/// <param name="focusTo">focused block where new block will create</param>
	/// <param name="useMoreMatch">using more match algorithm</param>
	/// <param name="t">Type of new block if more than 3 matched</param>
	/// <param name="specials">special blocks which may not activate again</param>
	int destroyBlocks(List<Block> v, Block focusTo = null, bool useMoreMatch = true, MainGameSystem.SpecialBlock t = MainGameSystem.SpecialBlock.MATCHED_4_HOR, Block[] specials = null)
	{
		Block eligibleFocus = null;
		int destroyCount = 0;
		// The focus, where a new special will appear, is searched from the end of v back to index
		// 1. Each eligible block overwrites the previous pick, so the winner is the eligible block
		// nearest the start, and v[0] is never chosen. Chained, slimed or special blocks are
		// passed over. Example: with five blocks and v[1] chained, the focus is v[2]; with no
		// eligible block focusTo stays null.
		if (useMoreMatch && v.Count > 3 && focusTo == null) {
			for (int i = 1 ; i < v.Count; ++i) {
				if (v.Count - i < 1)
					break;
				focusTo = v [v.Count - i];
				if (focusTo._closedType == MainGameSystem.ClosedBlock.CHAINED ||
					focusTo._closedType == MainGameSystem.ClosedBlock.DIRTY || 
					focusTo._specialType != MainGameSystem.SpecialBlock.NONE)
					continue;
				eligibleFocus = v [v.Count - i];
			}
			focusTo = eligibleFocus;
		}

		List<Block> activatedSpecials = new List<Block>();

		foreach(var e in v) {
			// FIXED or busy blocks are skipped whole: not cleared, not charged into gauges, not
			// counted. That keeps specials already firing from being set off again by their own
			// blast.
			if (e._closedType == MainGameSystem.ClosedBlock.FIXED)
				continue;			
			if (e.isBusy)
				continue;

			// Only a plain block that is neither chained nor slimed leaves the grid here; chained
			// and slimed blocks lose their cover further down instead, and a special stays in its
			// cell and is collected for activation.
			if (e._closedType != MainGameSystem.ClosedBlock.CHAINED &&
				e._closedType != MainGameSystem.ClosedBlock.DIRTY &&
				_tiles[(int)e._posInBoard.x, (int)e._posInBoard.y] != null &&
				_tiles[(int)e._posInBoard.x, (int)e._posInBoard.y]._specialType == MainGameSystem.SpecialBlock.NONE)
				_tiles[(int)e._posInBoard.x, (int)e._posInBoard.y] = null;

			bool isSpecial = (e._specialType == MainGameSystem.SpecialBlock.MATCHED_4_HOR
				|| e._specialType == MainGameSystem.SpecialBlock.MATCHED_4_VER
				|| e._specialType == MainGameSystem.SpecialBlock.MATCHED_5
				|| e._specialType == MainGameSystem.SpecialBlock.MATCHED_CROSS);

			Vector2 flyingListSource;

			Transform gauge;
			// Each colour charges its own power gauge and, when it is the monster's colour and the
			// monster is neither targeting nor attacking, one point of the monster gauge. A block
			// of any other _type, such as a 5-match block, charges the blue gauge and leaves the
			// monster gauge alone.
			switch (e._type) {
			case MainGameSystem.CommonBlock.BLUE:
				gauge = LM.uiElms.BluePowerGauge;
				if (_monster._monsterBlock == PowerStrike.Power.BLUE && !monsterTargets && !monsterAttacks) {
					_monster._monsterBlockCurrent += 1.0f;
					LM.uiElms._monsterBlock.fillAmount = _monster._monsterBlockCurrent / _monster._monsterBlockMax;
				}
				break;
			case MainGameSystem.CommonBlock.RED:
				gauge = LM.uiElms.RedPowerGauge;
				if (_monster._monsterBlock == PowerStrike.Power.RED && !monsterTargets && !monsterAttacks) {
					_monster._monsterBlockCurrent += 1.0f;
					LM.uiElms._monsterBlock.fillAmount = _monster._monsterBlockCurrent / _monster._monsterBlockMax;
				}
				break;
			case MainGameSystem.CommonBlock.GREEN:
				gauge = LM.uiElms.GreenPowerGauge;
				if (_monster._monsterBlock == PowerStrike.Power.GREEN && !monsterTargets && !monsterAttacks) {
					_monster._monsterBlockCurrent += 1.0f;
					LM.uiElms._monsterBlock.fillAmount = _monster._monsterBlockCurrent / _monster._monsterBlockMax;
				}
				break;
			case MainGameSystem.CommonBlock.PURPLE:
				gauge = LM.uiElms.PurplePowerGauge;
				if (_monster._monsterBlock == PowerStrike.Power.PURPLE && !monsterTargets && !monsterAttacks) {
					_monster._monsterBlockCurrent += 1.0f;
					LM.uiElms._monsterBlock.fillAmount = _monster._monsterBlockCurrent / _monster._monsterBlockMax;
				}
				break;
			case MainGameSystem.CommonBlock.ORANGE:
				gauge = LM.uiElms.OrangePowerGauge;
				if (_monster._monsterBlock == PowerStrike.Power.ORANGE && !monsterTargets && !monsterAttacks) {
					_monster._monsterBlockCurrent += 1.0f;
					LM.uiElms._monsterBlock.fillAmount = _monster._monsterBlockCurrent / _monster._monsterBlockMax;
				}
				break;
			default:
				gauge = LM.uiElms.BluePowerGauge;
				break;
			}

			PowerStrike ps = gauge.parent.GetComponent<PowerStrike>();
			// The gauge rises by one only while its PowerStrike is available and below maxPower,
			// and only then can a flying dot start, with a one in two chance because Random.Range
			// over ints excludes its upper bound.
			if (ps.available && ps.currentPower < ps.maxPower) {
				ps.currentPower++;

				UISprite us = gauge.GetComponent<UISprite>();
				us.fillAmount = ps.currentPower / ps.maxPower;


				//Instantiate fly dot!!!
				flyingListSource = -gauge.transform.InverseTransformPoint(0, 0, 0);
				if (e != null && e.flyingDot != null) {
					FlyingList dot = e.flyingDot;
					if (UnityEngine.Random.Range (0, 2) == 1) {
						dot.gameObject.SetActive (true);
						dot.generate (LM.uiElms._panel, flyingListSource);
					}
				}
			}


			// Without a focus, slime is cleared by mode: a match cleans slime off the four
			// neighbours of each block, while a blast cleans only the slimed block it hits. Runs
			// from checkDestroyBlock hold no slimed blocks, so matches reach slime only through
			// neighbours.
			if (focusTo == null) {
				if (e._closedType != MainGameSystem.ClosedBlock.CHAINED &&
				    e._closedType != MainGameSystem.ClosedBlock.DIRTY) {
					if (isSpecial)
						activatedSpecials.Add (e);
					else {

						if (e.parsys != null)
							e.parsys.Play ();
						e.GetComponent<Animator> ().SetInteger ("Count", 0);
						e.GetComponent<Animator> ().SetTrigger ("Play");
					}
				} else if (e._closedType == MainGameSystem.ClosedBlock.CHAINED) {
					// A chain takes one hit: the block loses CHAINED, stays in its cell, and its
					// chain effect is shrunk, played and removed after one second.
					LM.PlaySingleShot (LM.levelData.chainBreak);
					e._closedType = MainGameSystem.ClosedBlock.NONE;

					Transform effect = e.transform.Find ("ChainExplosion");
					effect.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
					ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem> ();
					particles.Play ();

					Destroy (effect.gameObject, 1);
				}					

				if (useMoreMatch) { 
					int ex = (int)e._posInBoard.x;
					int ey = (int)e._posInBoard.y;
					List<Block> nearBlocks = new List<Block> ();

					if (ex > 0) {
						Block nb1 = _tiles [ex - 1, ey];
						if (nb1 != null)
							nearBlocks.Add(nb1);
					}
					if (ex < _tilesNum.x - 1) {
						Block nb2 = _tiles [ex + 1, ey];
						if (nb2 != null)
							nearBlocks.Add(nb2);
					}
					if (ey > 0) {
						Block nb3 = _tiles [ex, ey - 1];
						if (nb3 != null)
							nearBlocks.Add(nb3);
					}
					if (ey < _tilesNum.y - 1) {
						Block nb4 = _tiles [ex, ey + 1];
						if (nb4 != null)
							nearBlocks.Add(nb4);
					}

					for (int i = 0; i < nearBlocks.Count; ++i) {
						if (nearBlocks [i]._closedType == MainGameSystem.ClosedBlock.DIRTY) {
							LM.PlaySingleShot (LM.levelData.slimeBreak);
							nearBlocks [i]._closedType = MainGameSystem.ClosedBlock.NONE;

							Transform effect = nearBlocks [i].transform.Find ("SlimeExplosion");
							effect.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
							ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem> ();
							particles.Play ();
							Destroy (effect.gameObject, 0.5f);
						}
					}
				} else {
					if (e._closedType == MainGameSystem.ClosedBlock.DIRTY) {
						LM.PlaySingleShot (LM.levelData.slimeBreak);
						e._closedType = MainGameSystem.ClosedBlock.NONE;

						Transform effect = e.transform.Find ("SlimeExplosion");
						effect.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
						ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem> ();
						particles.Play ();
						Destroy (effect.gameObject, 0.5f);
					}
				}
			}
			else
			{
				// A focus only comes from the search at the top, which needs useMoreMatch, since
				// callers here pass none; so this branch always clears neighbour slime the same
				// way the match path does.
				if (e._closedType != MainGameSystem.ClosedBlock.CHAINED &&
					e._closedType != MainGameSystem.ClosedBlock.DIRTY) {
					if (isSpecial)
						activatedSpecials.Add (e);
					else {

						if (e.parsys != null)
							e.parsys.Play ();
						e.GetComponent<Animator> ().SetInteger ("Count", 0);
						e.GetComponent<Animator> ().SetTrigger ("Play");
					}
				} else if (e._closedType == MainGameSystem.ClosedBlock.CHAINED) {
					LM.PlaySingleShot (LM.levelData.chainBreak);
					e._closedType = MainGameSystem.ClosedBlock.NONE;

					Transform effect = e.transform.Find ("ChainExplosion");
					effect.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
					ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem> ();
					particles.Play ();

					Destroy (effect.gameObject, 1);
				}

				int ex = (int)e._posInBoard.x;
				int ey = (int)e._posInBoard.y;
				List<Block> nearBlocks = new List<Block> ();

				if (ex > 0) {
					Block nb1 = _tiles [ex - 1, ey];
					if (nb1 != null)
						nearBlocks.Add(nb1);
				}
				if (ex < _tilesNum.x - 1) {
					Block nb2 = _tiles [ex + 1, ey];
					if (nb2 != null)
						nearBlocks.Add(nb2);
				}
				if (ey > 0) {
					Block nb3 = _tiles [ex, ey - 1];
					if (nb3 != null)
						nearBlocks.Add(nb3);
				}
				if (ey < _tilesNum.y - 1) {
					Block nb4 = _tiles [ex, ey + 1];
					if (nb4 != null)
						nearBlocks.Add(nb4);
				}

				for (int i = 0; i < nearBlocks.Count; ++i) {
					if (nearBlocks [i]._closedType == MainGameSystem.ClosedBlock.DIRTY) {
						LM.PlaySingleShot (LM.levelData.slimeBreak);
						nearBlocks [i]._closedType = MainGameSystem.ClosedBlock.NONE;

						Transform effect = nearBlocks [i].transform.Find ("SlimeExplosion");
						effect.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
						ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem> ();
						particles.Play ();
						Destroy (effect.gameObject, 0.5f);
					}
				}
			}

			// Every block past the FIXED and busy checks counts, including chained, slimed and
			// special blocks that stay on the board.
			++destroyCount;
		}

		// When specials were reached, the listed blocks get denySpecialActivation and each reached
		// special starts its own coroutine; _isFilling is left unset, so the refill waits. With
		// none reached, _isFilling lets updateEmptyFill drop blocks into the cleared cells.
		if (activatedSpecials.Count > 0) {
			if (specials != null && specials.Length > 0)
			{
				for (int i = 0; i < specials.Length; i++)
				{
					specials[i].denySpecialActivation = true;
				}
			}
			foreach (var e in activatedSpecials) {
				StartCoroutine (ActivateSpecialBlock(e));
			}

			activatedSpecials.Clear ();
		} else {
			_isFilling = true;
		}

		// A special is made only with a focus: four blocks give type t, more than four give a
		// cross when t is MATCHED_CROSS and a 5-match block otherwise. Example: a vertical run of
		// 4 passed with MATCHED_4_VER gives a vertical line block; an L of two runs of 3 sharing a
		// corner has 5 blocks and gives a cross.
		if (focusTo) {
			if (v.Count == 4) {
				createSpecialBlock (t, focusTo);
			} else if (v.Count > 4) {
				if (t == MainGameSystem.SpecialBlock.MATCHED_CROSS)
					createSpecialBlock (MainGameSystem.SpecialBlock.MATCHED_CROSS, focusTo);
				else
					createSpecialBlock (MainGameSystem.SpecialBlock.MATCHED_5, focusTo);
			}
		}

		// blockAfterAttackNum gains the same count the method returns.
		blockAfterAttackNum += destroyCount;

		return destroyCount;
	}

	/// <summary>
	/// One match pass, run only in GAME_BUSY once refilling and special activations are over and no
	/// block is still moving. Columns are scanned top to bottom and rows left to right; at most one
	/// group is destroyed per pass, and the next pass waits for the refill that destruction starts.
	/// </summary>
	void updateThreeMatching()
	{
		// The first frame of play switches GAME_READY to GAME_WORK and shows the busy label; this
		// pass then stops at one of the checks below.
		if (_gameState == MainGameSystem.GameState.GAME_READY) {
			_gameState = MainGameSystem.GameState.GAME_WORK;
			LM.uiElms._descriptLabel.text = "Busy ... ...";
			LM.uiElms._descriptLabel.gameObject.GetComponent<Animator> ().Play (DescriptAnimState);
		}

		if (_isFilling)
			return;

		if (isSpecialActivated)
			return;

		if (_gameState != MainGameSystem.GameState.GAME_BUSY)
			return;

		if (isBlocksMoveToAnim ())
			return;

		destroyVertical.Clear ();
		destroyHorizontal.Clear ();
		store.Clear ();

		MainGameSystem.CommonBlock type;

		//Find vertical path
		for (int i = 0; i < _tilesNum.x; ++i) {
			// Each column starts from the BLUE seed with an empty store, so runs never carry over
			// between columns; the run still open at the column's end is flushed after the inner
			// loop.
			type = MainGameSystem.CommonBlock.BLUE;
			store.Clear ();

			for (int j = 0; j < _tilesNum.y; ++j) {
				type = checkDestroyBlock (type, destroyVertical, i, j);
			}

			if (store.Count >= 3) {
				destroyVertical.Add (new List<Block> (store));
			}
		}

		//Find horizontal path
		for (int j = 0; j < _tilesNum.y; ++j) {
			type = MainGameSystem.CommonBlock.BLUE;
			store.Clear ();

			for (int i = 0; i < _tilesNum.x; ++i) {
				type = checkDestroyBlock (type, destroyHorizontal, i, j);
			}

			if (store.Count >= 3) {
				destroyHorizontal.Add (new List<Block> (store));
			}
		}

		// Find a horizontal path crossing the first vertical path
		List<Block> crossVertical = null;
		List<Block> crossHorizontal = null;

		// Only the first vertical run is tested for a crossing: the first of its blocks found in
		// any horizontal run pairs the two.
		if (destroyVertical.Count > 0) {
			foreach (var e in destroyVertical [0]) {
				var found = findDestroyBlockInList (destroyHorizontal, e);
				if (found == null)
					continue;

				crossVertical = destroyVertical [0];
				crossHorizontal = found;
				break;
			}
		}

		// A crossing destroys the union of both runs; either run reaching 5 makes the new special
		// a 5-match block instead of a cross.
		if (crossVertical != null) {
			MainGameSystem.SpecialBlock specialBlockType = MainGameSystem.SpecialBlock.MATCHED_CROSS;

			var allOfList = new List<Block> (crossVertical.Count + crossHorizontal.Count);
			allOfList.AddRange (crossVertical);
			allOfList.AddRange (crossHorizontal);
			allOfList = allOfList.Distinct ().ToList ();

			if (crossVertical.Count >= 5 || crossHorizontal.Count >= 5)
				specialBlockType = MainGameSystem.SpecialBlock.MATCHED_5;

			destroyBlocks (allOfList, null, true, specialBlockType);

			// The sound index wraps after 6, so comboSounds entries 0 to 6 play in turn: after
			// index 6 plays it becomes 7 and is reset to 0 on the next group. comboMultiplier
			// grows by one for each group destroyed.
			if (comboSoundIndex > 6)
				comboSoundIndex = 0;
			LM.PlaySingleShot (LM.levelData.comboSounds [comboSoundIndex]);
			++comboMultiplier;
			++comboSoundIndex;
		} else if (destroyVertical.Count > 0) {
			// Without a crossing, the first vertical run wins over any horizontal run; its type
			// argument turns a run of four into a vertical line block.
			destroyBlocks (destroyVertical [0], null, true, MainGameSystem.SpecialBlock.MATCHED_4_VER);

			if (comboSoundIndex > 6)
				comboSoundIndex = 0;
			LM.PlaySingleShot (LM.levelData.comboSounds [comboSoundIndex]);
			++comboMultiplier;
			++comboSoundIndex;
		} else if (destroyHorizontal.Count > 0) {
			destroyBlocks (destroyHorizontal [0], null, true, MainGameSystem.SpecialBlock.MATCHED_4_HOR);

			if (comboSoundIndex > 6)
				comboSoundIndex = 0;
			LM.PlaySingleShot (LM.levelData.comboSounds [comboSoundIndex]);
			++comboMultiplier;
			++comboSoundIndex;
		} else {
			// No run is left, so the cascade from this swap is over and the player action goes
			// back to MOVING.
			_playerAction = MainGameSystem.PlayerActions.MOVING;
		}
	}

	void updateTouchBoard()
	{
		// Turns a press and drag into a swap: GAME_PLAYING picks the block under the press,
		// GAME_SELECT_BLOCK waits until the pointer leaves that block and then swaps toward the
		// drag, and releasing the button returns to GAME_PLAYING. Nothing is read while blocks
		// move or a popup is open.
		if (isBlocksMoveToAnim ())
			return;

		if (LM.popupContainer.current != PopupsContainer.PopupType.NONE)
			return;

		if (Input.GetMouseButton (0)) {
			var touchPoint = screenTo2DPoint (Input.mousePosition);

			// Touches on the shade are ignored
			if (intersectNodeToPoint (LM.uiElms._shade, touchPoint))
				return;

			// Only touch to board area
			if (!intersectNodeToPoint (LM.uiElms._board, touchPoint))
				return;

			if (_gameState == MainGameSystem.GameState.GAME_PLAYING) {
				Vector2 bPos = findIntersectBlock (touchPoint);
				if (bPos.x >= 0) {
					// Set start postion
					_selectedBlock = bPos;
					Block b = _tiles [(int)bPos.x, (int)bPos.y];
					// Only an uncovered block can be picked; a covered one moves to
					// GAME_SELECT_WRONG_BLOCK, which ignores the drag until release.
					if (b._closedType == MainGameSystem.ClosedBlock.NONE) {
						// Success select block
						_gameState = MainGameSystem.GameState.GAME_SELECT_BLOCK;
						b.touchDown ();
					} else {
						// Bottom layer is obstacle.
						_gameState = MainGameSystem.GameState.GAME_SELECT_WRONG_BLOCK;
					}
				}
			} else if (_gameState == MainGameSystem.GameState.GAME_SELECT_BLOCK) {
				int si = (int)_selectedBlock.x;
				int sj = (int)_selectedBlock.y;
				Block b = _tiles [si, sj];

				// If not intercept block after mouse drag
				if (!intersectNodeToPoint (b.gameObject, touchPoint)) {
					float dx = touchPoint.x - b.transform.localPosition.x;
					float dy = touchPoint.y - b.transform.localPosition.y;

					b.touchUp ();

					int ti = si;
					int tj = sj;

					// The larger of dx and dy picks the axis. Rows grow downward on screen, so a
					// negative dy means the next row. Example: dx = 30, dy = -80 picks the
					// vertical axis and tj + 1, the block below.
					if (System.Math.Abs (dx) > System.Math.Abs (dy)) {
						if (dx > 0)
							++ti;
						else
							--ti;
					} else {
						if (dy < 0)
							++tj;
						else
							--tj;
					}

					// Out of board area
					bool isValid = ti >= 0 && ti < _tilesNum.x && tj >= 0 && tj < _tilesNum.y;

					// A covered target returns here, and a move off the board also ends without a
					// swap; in both cases the state stays GAME_SELECT_BLOCK.
					if (isValid && _tiles [ti, tj]._closedType != MainGameSystem.ClosedBlock.NONE)
						return;

					if (isValid) {
						_gameState = MainGameSystem.GameState.GAME_SWAP_BLOCK;

						swapBlock (si, sj, ti, tj);

						LM.PlaySingleShot (LM.levelData.swipeBlock);
					}
				}
			}
		} else {
			if (_gameState == MainGameSystem.GameState.GAME_SELECT_BLOCK) {
				Block b = _tiles [(int)_selectedBlock.x, (int)_selectedBlock.y];
				b.touchUp ();
				_gameState = MainGameSystem.GameState.GAME_PLAYING;
			} else if (_gameState == MainGameSystem.GameState.GAME_SELECT_WRONG_BLOCK) {
				_gameState = MainGameSystem.GameState.GAME_PLAYING;
			}
		}
	}

	protected void updateEmptyFill()
	{
		// Walks the grid once per refill: only while _isFilling is set, no special is active, the
		// state is GAME_BUSY and no push is under way. Each column is walked from the bottom row
		// up; an empty cell takes the nearest movable block above it, or queues a new block when
		// there is none.
		if (!_isFilling)
			return;

		if (isSpecialActivated)
			return;

		if (_gameState != MainGameSystem.GameState.GAME_BUSY)
			return;

		if (_isPushing)
			return;

		// Go up from bottom
		for (int column = 0; column < _tilesNum.x; ++column) {
			for (int row = (int)_tilesNum.y - 1; row >= 0; --row) {
				if (_tiles [column, row] != null)
					continue;

				Block b = null;

				// Row 0 is the top row, so an empty cell there can only be filled by a new block.
				if (row == 0) {
					blocksQueue.Add (
						new Vector3(
							UnityEngine.Random.Range (0, LM.levelData.blockPrefabs.Length), column, row
						)
					);
				} else {
					// Linear searching
					for (int above = row - 1; above >= 0; --above) {
						b = _tiles [column, above];

						if (b != null && b._closedType == MainGameSystem.ClosedBlock.NONE) {
							_tiles [column, above] = null;
							break;
						}

						// Nothing to fall down, a new block comes from the top
						if (above == 0) {
							blocksQueue.Add (
								new Vector3(
									UnityEngine.Random.Range (0, LM.levelData.blockPrefabs.Length), column, row
								)
							);
						}
					}
				}

				// b holds the last cell looked at, which may be a covered block or null, so it is
				// tested again before anything moves.
				if (b != null && b._closedType == MainGameSystem.ClosedBlock.NONE) {
					b.moveToY (tilePos (column, row).y);
					_tiles [column, row] = b;
					_tiles [column, row]._posInBoard = new Vector2 (column, row);
				}
			}
		}

		// Set even when nothing was queued; updatePushBlocks, run later in the same LateUpdate,
		// then clears both flags at once. While it is set, this method returns early, so nothing
		// is queued twice.
		_isPushing = true;
	}

	/// <summary>
	/// Pushes the queued new blocks into the empty grid slots.
	/// </summary>
	void updatePushBlocks()
	{
		// One queued block spawns each time 0.05 seconds have gathered, at most one per frame, so
		// 6 queued blocks take about 0.3 seconds. Entries come out in queue order: column by
		// column, lowest empty row first.
		if (!_isPushing)
			return;

		if (blocksQueue.Count > 0) {
			blockTimer += Time.deltaTime;

			if (blockTimer >= 0.05f) {
				Vector3 v = blocksQueue [0];
				var prefabIndex = (int)v.x;
				var column = (int)v.y;
				var row = (int)v.z;

				// pushNewItem may give no block; the entry is removed either way, so the queue
				// shrinks on every spawn step.
				Block b = pushNewItem (prefabIndex, column, row);

				if (b) {
					b.moveToY (tilePos (column, row).y);
					_tiles [column, row] = b;
					_tiles [column, row]._posInBoard = new Vector2 (column, row);
				}
				blocksQueue.Remove (blocksQueue [0]);

				blockTimer = 0;
			}
		} else {
			// An empty queue ends the refill; clearing _isFilling lets the next match pass scan
			// the new board.
			_isPushing = false;
			_isFilling = false;
			blockTimer = 0;
		}
	}

	bool checkIsSameBlock(Block b1, Block b2, Block b3)
	{
		// True when all three blocks share one _type.
		return b1._type == b2._type && b1._type == b3._type;
	}


	/// <summary>
	/// Generates the block explosion.
	/// </summary>
	/// <param name="current">Current.</param>
	/// <param name="type">Type of the special block.</param>
	void GenerateBlockExplosion(Block current, MainGameSystem.SpecialBlock type)
	{
		// Draws a blast: a centre orb at the block, removed after 0.5 seconds, plus orbs sent
		// toward the ends of the blasted lines. A horizontal block sends two along its row, a
		// vertical one two along its column, a cross four; for any other type the targets stay at
		// the block's own position.
		LM.PlaySingleShot (LM.levelData.electricity);

		GameObject orb = Instantiate (LM.uiElms.orbCenter);
		orb.transform.parent = LM.uiElms._panel.transform;
		orb.transform.localScale = new Vector3 (1, 1, 1);
		orb.transform.localPosition = current.transform.localPosition;

		Destroy (orb, 0.5f);

		Vector3 target1 = current.transform.localPosition;
		Vector3 target2 = current.transform.localPosition;
		Vector3 target3 = current.transform.localPosition;
		Vector3 target4 = current.transform.localPosition;

		switch (type) {
		case MainGameSystem.SpecialBlock.MATCHED_4_HOR:
			target1 = (Vector3)tilePos ((int)_tilesNum.x - 1, (int)current._posInBoard.y) + new Vector3(0, 0, -1);
			target2 = (Vector3)tilePos (0, (int)current._posInBoard.y) + new Vector3(0, 0, -1);
			break;
		case MainGameSystem.SpecialBlock.MATCHED_CROSS:
			target1 = (Vector3)tilePos ((int)_tilesNum.x - 1, (int)current._posInBoard.y) + new Vector3(0, 0, -1);
			target2 = (Vector3)tilePos (0, (int)current._posInBoard.y) + new Vector3(0, 0, -1);
			// tilePos with row 0 is the top of the column and row _tilesNum.y - 1 its bottom.
			target3 = (Vector3)tilePos ((int)current._posInBoard.x, 0) + new Vector3(0, 0, -1);
			target4 = (Vector3)tilePos ((int)current._posInBoard.x, (int)_tilesNum.y - 1) + new Vector3(0, 0, -1);
			break;
		case MainGameSystem.SpecialBlock.MATCHED_4_VER:
			target1 = (Vector3)tilePos ((int)current._posInBoard.x, 0) + new Vector3(0, 0, -1);
			target2 = (Vector3)tilePos ((int)current._posInBoard.x, (int)_tilesNum.y - 1) + new Vector3(0, 0, -1);
			break;
		}

		GameObject orb1 = Instantiate(LM.uiElms.orbCenter);
		orb1.transform.parent = LM.uiElms._panel.transform;
		orb1.transform.localScale = new Vector3(1, 1, 1);
		orb1.transform.localPosition = orb.transform.localPosition;
		MoveGameobjectToPosition(orb1, target1, 0.1f, 0f);

		GameObject orb2 = Instantiate(LM.uiElms.orbCenter);
		orb2.transform.parent = LM.uiElms._panel.transform;
		orb2.transform.localScale = new Vector3(1, 1, 1);
		orb2.transform.localPosition = orb.transform.localPosition;
		MoveGameobjectToPosition(orb2, target2, 0.1f, 0f);

		if (type == MainGameSystem.SpecialBlock.MATCHED_CROSS) {
			GameObject orb3 = Instantiate(LM.uiElms.orbCenter);
			orb3.transform.parent = LM.uiElms._panel.transform;
			orb3.transform.localScale = new Vector3(1, 1, 1);
			orb3.transform.localPosition = orb.transform.localPosition;
			MoveGameobjectToPosition(orb3, target3, 0.1f, 0f);

			GameObject orb4 = Instantiate(LM.uiElms.orbCenter);
			orb4.transform.parent = LM.uiElms._panel.transform;
			orb4.transform.localScale = new Vector3(1, 1, 1);
			orb4.transform.localPosition = orb.transform.localPosition;
			MoveGameobjectToPosition(orb4, target4, 0.1f, 0f);
		}
	}

	/// <summary>
	/// Generates the block sparkling.
	/// </summary>
	/// <param name="current">Current.</param>
	/// <param name="blocks">Blocks.</param>
	void GenerateBlockSparkling(Block current, List<Block> blocks)
	{
		// Draws a spark from the source block toward each listed block, skipping any at the
		// source's own position. Each spark faces its block and its particle size scales with
		// distance, for example 400 units give 400 / 800 = 0.5; the centre orb and all sparks are
		// removed after 0.5 seconds.
		LM.PlaySingleShot(LM.levelData.electricity);

		GameObject orb = Instantiate (LM.uiElms.orbCenter);
		orb.transform.parent = LM.uiElms._panel.transform;
		orb.transform.localScale = new Vector3 (1, 1, 1);
		orb.transform.localPosition = current.transform.localPosition;

		Destroy (orb, 0.5f);

		for (int i = 0; i < blocks.Count; ++i) {

			if (blocks [i].transform.localPosition == current.transform.localPosition)
				continue;

			GameObject sparkle = Instantiate(LM.uiElms.sparkCenter);
			sparkle.transform.parent = LM.uiElms._panel.transform;
			sparkle.transform.localScale = new Vector3 (1, 1, 1);
			sparkle.transform.localPosition = current.transform.localPosition;

			float distance = Vector3.Distance (blocks [i].transform.localPosition, sparkle.transform.localPosition);

			ParticleSystem particles = sparkle.GetComponent<ParticleSystem> ();
			particles.startSize = distance/800;

			sparkle.transform.localRotation = Quaternion.LookRotation (blocks [i].transform.localPosition - sparkle.transform.localPosition);

			Destroy (sparkle, 0.5f);
		}
	}

	/// <summary>
	/// In the normal state scene draw frame
	/// </summary>
	void LateUpdate()
	{
		// Runs after the frame's match pass, in the order refill, touch, push; pushing after the
		// refill lets an empty queue close the refill in the frame it began. Nothing runs once the
		// game has ended.
		if (_gameEnd)
			return;

		base.LateUpdate ();

		updateEmptyFill ();
		updateTouchBoard ();
		updatePushBlocks ();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Each frame runs the base update and then one match pass; neither runs once the game has
		// ended.
		if (_gameEnd)
			return;
		
		base.Update ();
		updateThreeMatching ();
	}
}
