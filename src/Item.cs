/*
 * Drives one game piece on a match-three board: it picks its colour or special type, animates
 * falling along a queue of squares, swaps with a neighbour on drag, and clears itself and others
 * when destroyed. Update moves the piece through `nextSquares`, using each square's `AnimItem` as
 * a reservation so pieces falling into the same column keep their spacing. `SwitchDirection` finds
 * the neighbour and starts the `Switching` coroutine, which either reverts the swap or commits it
 * and marks specials to create through `NextType`. `DestroyItem` either returns the piece to the
 * pool or turns it into its pending special via `ChangeType`. Line, bomb and colour clears fan out
 * through static helpers that call `DestroyItem` on other pieces and nudge nearby pieces with
 * `AddOffset`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
	[SerializeField]
	private ItemEffectController itemEffect;

	/// <summary>
	/// Particle object attached to the sprite (fireflies for ingredients); ReleaseToPool destroys
	/// it.
	/// </summary>
	public GameObject particles;

	public SpriteRenderer sprRenderer;

	public SpriteRenderer sprShadowRenderer;

	/// <summary>
	/// Square this piece is linked to; it is cleared in SetToDefault only while that square still
	/// points back to this piece.
	/// </summary>
	public Square square;

	public bool dragThis;

	public Vector3 mousePos;

	public Vector3 deltaPos;

	public Vector3 switchDirection;

	private Square neighborSquare;

	private Item switchItem;

	public bool hasBonusMove;

	/// <summary>
	/// Pending special type; ChangeType applies it to currentType and then resets it to NONE.
	/// </summary>
	public ItemsTypes NextType;

	public ItemsTypes currentType;

	public Animation anim;

	/// <summary>
	/// Re-entry guard for DestroyItem, so a piece hit by several clears in one chain is processed
	/// once.
	/// </summary>
	public bool destroying;

	private float xScale;

	private float yScale;

	public Vector2 moveDirection;

	public float spawnOffset;

	private bool IsAnimStarted;

	private bool IsActivated;

	public bool DestroyAfterFalling;

	public bool introAnim;

	private float time;

	private Vector3 startPos;

	/// <summary>
	/// Time.time at which the piece becomes visible and may start moving; the appear animation
	/// starts 0.25 s earlier.
	/// </summary>
	public float activationTime;

	private Vector3 offsetVector = Vector3.zero;

	private float offsetStartTime;

	public AnimationCurve offsetCurve;

	private Item spawnedItem;

	/// <summary>
	/// Path of squares the piece still has to fall through; element 0 is the square currently being
	/// approached.
	/// </summary>
	public List<Square> nextSquares = new List<Square>();

	/// <summary>
	/// -1 means unset, 0 and up index the normal sprites, 666 marks line and bomb specials, 555
	/// rainbow, and 1000 and up ingredients.
	/// </summary>
	public int color = -1;

	/// <summary>
	/// Seconds per square at row 0; Update shortens this by 0.007 s per row.
	/// </summary>
	private float baseDuration = 0.18f;

	private float duration = 0.13f;

	/// <summary>
	/// Fraction of a step after which the piece gives up its reservation on the target square,
	/// letting the next piece follow.
	/// </summary>
	private float nextDropLimit = 0.5f;

	private float offsetPower = 0.5f;

	private float offsetDuration = 0.4f;

	/// <summary>
	/// Resets pooled visuals before reuse, then chooses a colour: -1 asks GenColor, which reads the
	/// square, so `square` must already be set. A pending NextType is applied afterwards, so it
	/// overrides the colour just chosen.
	/// </summary>
	public void Init(int color = -1)
	{
		anim.Stop();
		sprRenderer.transform.localRotation = Quaternion.identity;
		sprRenderer.transform.localScale = Vector3.one;
		if (color == -1)
		{
			GenColor();
		}
		else
		{
			SetColor(color);
		}
		if (NextType != ItemsTypes.NONE)
		{
			ChangeType();
		}
		sprRenderer.sortingOrder = 2;
		sprShadowRenderer.sortingOrder = 1;
		xScale = base.transform.localScale.x;
		yScale = base.transform.localScale.y;
	}

	/// <summary>
	/// Only the exact value 1000 counts; ChangeType always uses ingredient index 0, which produces
	/// this value.
	/// </summary>
	public bool IsIngredient()
	{
		if (color == 1000)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Attaches the bonus-move marker as a child; hasBonusMove makes CheckForEffects add two moves
	/// when the piece is destroyed.
	/// </summary>
	public void AddBonusMove()
	{
		GameObject bonusMove = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/bonusMove")) as GameObject;
		bonusMove.transform.SetParent(base.transform);
		bonusMove.name = "bonusMove";
		bonusMove.transform.localScale = Vector3.one * 2f;
		bonusMove.transform.localPosition = Vector3.zero;
		hasBonusMove = true;
	}

	/// <summary>
	/// Builds the list of allowed colours by excluding the colours of the left, right and lower
	/// neighbours, so a new piece tends not to form a match on arrival.
	/// </summary>
	public void GenColor(int exceptColor = -1, bool onlyNONEType = false)
	{
		int row = square.row;
		int col = square.col;
		List<int> list = new List<int>();
		for (int i = 0; i < LevelManager.instance.colorLimit; i++)
		{
			bool allowed = true;
			if (col > 0)
			{
				// The left neighbour is only considered when it passes CanGoInto, while the right
				// and lower ones must pass CanGoOut.
				Square left = LevelManager.instance.GetSquare(col - 1, row);
				if (left != null && left.item != null && left.CanGoInto() && left.item.color == i)
				{
					allowed = false;
				}
			}
			if (col < LevelManager.instance.maxCols - 1)
			{
				Square right = LevelManager.instance.GetSquare(col + 1, row);
				if (right != null && right.item != null && right.CanGoOut() && right.item.color == i)
				{
					allowed = false;
				}
			}
			if (row < LevelManager.instance.maxRows)
			{
				Square below = LevelManager.instance.GetSquare(col, row + 1);
				if (below != null && below.item != null && below.CanGoOut() && below.item.color == i)
				{
					allowed = false;
				}
			}
			if (allowed && i != exceptColor)
			{
				list.Add(i);
			}
		}
		int needColor = 0;
		// A cell whose level value is neither -3 nor -1 is predefined by the level: a map item
		// value of 1 to 99 becomes a pending special type, and otherwise the level value itself is
		// the colour. For example, with width 9, row 2 and col 3 the map index is 2*9+3 = 21.
		if (LevelManager.instance.curLevel.arr[row, col] != -3 && LevelManager.instance.curLevel.arr[row, col] != -1)
		{
			if (LevelManager.instance.curLevel.mapData.items[row * LevelManager.instance.curLevel.mapData.width + col] > 0 && LevelManager.instance.curLevel.mapData.items[row * LevelManager.instance.curLevel.mapData.width + col] < 100)
			{
				NextType = (ItemsTypes)LevelManager.instance.curLevel.mapData.items[row * LevelManager.instance.curLevel.mapData.width + col];
			}
			else
			{
				needColor = LevelManager.instance.curLevel.arr[row, col];
			}
			// Marks the predefined cell as consumed so later refills use the generated path
			// instead.
			LevelManager.instance.curLevel.SetItemUsed(row, col);
		}
		else
		{
			// On score levels the difficulty slider is driven by progress: 1 while the score is
			// still below the target, 0 once it is reached.
			if (LevelManager.instance.IsTarget(Target.SCORE))
			{
				if (LevelManager.instance.GetScoreOnStep() < LevelManager.instance.GetTarget(Target.SCORE).collectCount)
				{
					SliderDif.instance.slider.value = 1f;
				}
				else
				{
					SliderDif.instance.slider.value = 0f;
				}
			}
			needColor = LevelManager.instance.curLevel.GetNeedColor(LevelManager.instance.GetCurColors(), SliderDif.instance.slider.value, list);
			if (list.Count > 0)
			{
				needColor = LevelManager.instance.curLevel.GetNeedColor(LevelManager.instance.GetCurColors(), SliderDif.instance.slider.value, list);
			}
			// Rerolls uniformly from 0 to colorLimit-1 until the result differs from exceptColor;
			// with colorLimit of 1 and exceptColor 0 this loop cannot end.
			if (exceptColor == needColor)
			{
				while (needColor == exceptColor)
				{
					needColor = UnityEngine.Random.Range(0, LevelManager.instance.colorLimit);
				}
			}
		}
		// A pending special keeps the special's sprite, so the colour is only applied to plain
		// pieces.
		if (NextType == ItemsTypes.NONE)
		{
			SetColor(needColor);
		}
	}

	/// <summary>
	/// randColor indexes the sprite and shadow tables directly, so it must be a valid plain colour
	/// index.
	/// </summary>
	private void SetColor(int randColor)
	{
		sprRenderer.sprite = Data.consts.modItems[randColor];
		sprShadowRenderer.sprite = Data.consts.modItemShadows[randColor];
		color = randColor;
	}

	private void SetScaling(bool value)
	{
		if (itemEffect != null)
		{
			itemEffect.SetIsScaling(value);
		}
	}

	/// <summary>
	/// Clears all swap state; called when a swap cannot start and at the end of every Switching
	/// run.
	/// </summary>
	private void ResetDrag()
	{
		dragThis = false;
		switchDirection = Vector3.zero;
		neighborSquare = null;
		switchItem = null;
	}

	/// <summary>
	/// Per frame: wait for activation, step along the fall path with square reservations, then
	/// settle any explosion nudge, and finally derive depth from height.
	/// </summary>
	private void Update()
	{
		if (square == null)
		{
			return;
		}
		// Lower rows fall faster, e.g. row 5 gives 0.18 - 0.035 = 0.145 s per square.
		duration = baseDuration - square.row * 0.007f;
		if (!IsActivated && Time.time > activationTime - 0.25f)
		{
			if (!introAnim)
			{
				anim.Play("appear");
			}
			else
			{
				anim.Play("introAppear");
			}
			IsActivated = true;
			// Ingredients get their firefly particles once, at activation.
			if (currentType == ItemsTypes.INGREDIENT)
			{
				ParticleSystem particleSystem = UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.FIREFLIES), sprRenderer.transform);
				particles = particleSystem.gameObject;
				particleSystem.transform.position = sprRenderer.transform.position;
			}
		}
		if (Time.time < activationTime)
		{
			return;
		}
		if (nextSquares.Count > 0)
		{
			if (IsAnimStarted)
			{
				// Step finished: release the reached square. On the last square, snap exactly onto
				// it and stop; otherwise advance to the next square, start the new step from the
				// current position, and carry over the extra time.
				if (time / duration > 1f)
				{
					if (nextSquares[0].AnimItem == this)
					{
						nextSquares[0].AnimItem = null;
					}
					if (nextSquares.Count == 1)
					{
						base.transform.position = nextSquares[0].transform.position;
						nextSquares[0].AnimItem = null;
						nextSquares.RemoveAt(0);
						anim.PlayQueued("stop");
						IsAnimStarted = false;
						return;
					}
					nextSquares.RemoveAt(0);
					nextSquares[0].AnimItem = this;
					startPos = base.transform.position;
					time -= duration;
				}
				if (time / duration <= 1f)
				{
					// Another piece still holds the target square and this step is under halfway,
					// so the piece waits in place and time does not advance.
					if (nextSquares[0].AnimItem != null && nextSquares[0].AnimItem != this && time / duration < nextDropLimit)
					{
						return;
					}
					if (nextSquares[0].AnimItem == this && time / duration > nextDropLimit)
					{
						nextSquares[0].AnimItem = null;
					}
					if (nextSquares[0].AnimItem == null && time / duration < nextDropLimit)
					{
						nextSquares[0].AnimItem = this;
					}
					// With more squares ahead, the position is blended 30% of the way toward a
					// lerp aimed at the square after next, which rounds the corners of the path.
					if (nextSquares.Count == 1)
					{
						base.transform.position = Vector3.LerpUnclamped(startPos, nextSquares[0].transform.position, time / duration);
					}
					else
					{
						Vector3 towardNext = Vector3.LerpUnclamped(startPos, nextSquares[0].transform.position, time / duration);
						Vector3 towardSecond = Vector3.LerpUnclamped(startPos, nextSquares[1].transform.position, time / duration / 2f);
						base.transform.position = Vector3.LerpUnclamped(towardNext, towardSecond, time / duration * 0.3f);
					}
					time += Time.deltaTime;
				}
			}
			else if (nextSquares[0].AnimItem == null)
			{
				nextSquares[0].AnimItem = this;
				startPos = base.transform.position;
				time = 0f;
				IsAnimStarted = true;
			}
		}
		else
		{
			// Set when the piece must disappear on landing, e.g. when it comes to rest.
			if (DestroyAfterFalling)
			{
				DestroyItem(showScore: true);
			}
			// Explosion nudge: the piece is displaced from its square by offsetVector scaled by
			// offsetCurve over offsetDuration, then snapped back and the offset cleared.
			if (offsetVector != Vector3.zero && offsetDuration != 0f && square != null)
			{
				if (Time.time < offsetStartTime + offsetDuration)
				{
					base.transform.position = square.transform.position + offsetVector * offsetCurve.Evaluate(Mathf.Clamp01((Time.time - offsetStartTime) / offsetDuration));
				}
				else
				{
					offsetVector = Vector3.zero;
					base.transform.position = square.transform.position;
				}
			}
		}
		// Depth follows height: y = 8 gives z = -0.002 and y = -8 gives z = 0, keeping overlapping
		// pieces in a fixed order.
		base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, (base.transform.position.y + 8f) / 16f * -0.002f);
	}

	/// <summary>
	/// The push falls off with the square of the distance: power 0.6 at distance 1 gives 0.6, at
	/// distance 2 gives 0.15. source and target must be at different positions. A positive
	/// timeDelay makes the nudge start later, because Update compares Time.time with
	/// offsetStartTime.
	/// </summary>
	public void AddOffset(Square source, Square target, float power, float duration, float timeDelay = 0f)
	{
		offsetPower = power;
		offsetDuration = duration;
		offsetVector = (target.transform.position - source.transform.position).normalized * offsetPower / (target.transform.position - source.transform.position).sqrMagnitude;
		offsetStartTime = Time.time + timeDelay;
	}

	public void SwitchWith(Item secondItem)
	{
		if (!(secondItem == null))
		{
			SwitchDirection(base.transform.position - secondItem.transform.position);
		}
	}

	public void SwitchWith(Square secondSquare)
	{
		if (!(secondSquare == null))
		{
			SwitchDirection(base.transform.position - secondSquare.transform.position);
		}
	}

	/// <summary>
	/// delta is this piece's position minus the other position; only moves longer than 0.1 count.
	/// The dominant axis decides the direction, and the neighbour opposite the delta sign is
	/// chosen: a positive x means the other lies to the left.
	/// </summary>
	public void SwitchDirection(Vector3 delta)
	{
		deltaPos = delta;
		if (!(Vector3.Magnitude(deltaPos) > 0.1f))
		{
			return;
		}
		if (Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y) && deltaPos.x > 0f)
		{
			switchDirection.x = 1f;
		}
		else if (Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y) && deltaPos.x < 0f)
		{
			switchDirection.x = -1f;
		}
		else if (Mathf.Abs(deltaPos.x) < Mathf.Abs(deltaPos.y) && deltaPos.y > 0f)
		{
			switchDirection.y = 1f;
		}
		else if (Mathf.Abs(deltaPos.x) < Mathf.Abs(deltaPos.y) && deltaPos.y < 0f)
		{
			switchDirection.y = -1f;
		}
		if (switchDirection.x > 0f)
		{
			neighborSquare = square.GetNeighborLeft();
		}
		else if (switchDirection.x < 0f)
		{
			neighborSquare = square.GetNeighborRight();
		}
		else if (switchDirection.y > 0f)
		{
			neighborSquare = square.GetNeighborBottom();
		}
		else if (switchDirection.y < 0f)
		{
			neighborSquare = square.GetNeighborTop();
		}
		if (neighborSquare != null)
		{
			switchItem = neighborSquare.item;
		}
		// A swap needs both squares to allow movable pieces; an empty neighbour square is also
		// allowed, which lets a piece move into a gap.
		if (switchItem != null)
		{
			if (switchItem.square.squareType.HasFlag(SquareType.MOVABLE_ITEM) && square.squareType.HasFlag(SquareType.MOVABLE_ITEM))
			{
				StartCoroutine(Switching());
			}
			else
			{
				ResetDrag();
			}
		}
		else if (neighborSquare != null && neighborSquare.squareType.HasFlag(SquareType.MOVABLE_ITEM) && square.squareType.HasFlag(SquareType.MOVABLE_ITEM))
		{
			StartCoroutine(Switching());
		}
		else
		{
			ResetDrag();
		}
	}

	/// <summary>
	/// Swaps board links first so FindMatches sees the result, animates the swap, then either
	/// reverts it (no match of 3 and no special combo) or commits it, consuming a move and marking
	/// specials.
	/// </summary>
	private IEnumerator Switching()
	{
		if (switchDirection != Vector3.zero && neighborSquare != null)
		{
			bool backMove = false;
			// Blocks further drags; this coroutine only unblocks after a reverted swap, and a
			// committed swap leaves the block in place.
			LevelManager.instance.DragBlocked = true;
			neighborSquare.item = this;
			square.item = switchItem;
			int matchesHere = neighborSquare.FindMatches(neighborSquare.item.color).Count;
			int matchesInNeighborItem = 0;
			if (switchItem != null)
			{
				matchesInNeighborItem = square.FindMatches(square.item.color).Count;
			}
			// Keeps the count for this piece's colour alone; that count decides which special this
			// piece becomes, while the combined sum decides whether the swap is valid.
			int matchesHereOneColor = matchesHere;
			matchesHere += matchesInNeighborItem;
			// Two ingredients never count as a match with each other.
			if (currentType == ItemsTypes.INGREDIENT && switchItem != null && switchItem.currentType == ItemsTypes.INGREDIENT)
			{
				matchesHere = 0;
			}
			float startTime = Time.time;
			Vector3 startPos = base.transform.position;
			float speed = 5f * Data.GameSpeed();
			float distCovered = 0f;
			Vector3 _locScale = base.transform.localScale;
			Transform switchItemTransform = null;
			sprRenderer.sortingOrder = 100;
			if (switchItem != null && switchItem.transform != null)
			{
				switchItemTransform = switchItem.transform;
				switchItem.transform.position += Vector3.forward * 50f;
			}
			base.transform.position += Vector3.forward * 50f;
			// distCovered reaches 1 after 1/speed seconds, e.g. 0.2 s at game speed 1.
			while (distCovered < 1f)
			{
				distCovered = (Time.time - startTime) * speed;
				SwitchItems(base.transform, switchItemTransform, startPos, neighborSquare.transform.position, distCovered, _locScale);
				yield return new WaitForFixedUpdate();
			}
			// Revert unless there are at least 3 matches, a special combination, or a line or bomb
			// piece moved into an empty square.
			if (matchesHere < 3 && !(switchItem != null && IsMatchWithSpecial(this, switchItem)) && !(switchItem == null && IsBomb()))
			{
				neighborSquare.item = switchItem;
				square.item = this;
				backMove = true;
			}
			else
			{
				if (LevelManager.instance.limitType == LimitType.Moves)
				{
					LevelManager.instance.Limit--;
					if (LevelManager.instance.curLevel.HasTutorStep())
					{
						LevelManager.instance.curLevel.NextTutorStep();
					}
				}
				// Square references are updated only on commit; the revert path restores the
				// square-to-item links, and the piece fields were never changed.
				if (switchItem != null)
				{
					switchItem.square = square;
				}
				square = neighborSquare;
				LevelManager.instance.lastDraggedItem = this;
				LevelManager.instance.lastSwitchedItem = switchItem;
				if (matchesHereOneColor <= 4)
				{
					AudioManager.PlaySound(SoundID.MATCH_3TO4);
				}
				else
				{
					AudioManager.PlaySound(SoundID.MATCH_5TO6);
				}
				// 4 in a row becomes a line piece oriented by the swap direction, 5 becomes BOMB,
				// and 6 or more becomes BOMB_CROSS, all applied later through NextType.
				switch (matchesHereOneColor)
				{
				case 4:
					SetStrippedExtra(startPos - neighborSquare.transform.position);
					break;
				case 5:
					NextType = ItemsTypes.BOMB;
					break;
				default:
					if (matchesHereOneColor >= 6)
					{
						NextType = ItemsTypes.BOMB_CROSS;
					}
					break;
				}
				// When the neighbour's colour forms the special, the last dragged and switched
				// roles are reversed so the special belongs to the neighbour.
				if (switchItem != null)
				{
					switch (matchesInNeighborItem)
					{
					case 4:
						switchItem.SetStrippedExtra(startPos - square.transform.position);
						LevelManager.instance.lastDraggedItem = switchItem;
						LevelManager.instance.lastSwitchedItem = this;
						break;
					case 5:
						switchItem.NextType = ItemsTypes.BOMB;
						LevelManager.instance.lastDraggedItem = switchItem;
						LevelManager.instance.lastSwitchedItem = this;
						break;
					default:
						if (matchesInNeighborItem >= 6)
						{
							switchItem.NextType = ItemsTypes.BOMB_CROSS;
							LevelManager.instance.lastDraggedItem = switchItem;
							LevelManager.instance.lastSwitchedItem = this;
						}
						break;
					}
				}
				// Line and bomb pieces in a valid swap are destroyed anyway, even without a colour
				// match.
				if (IsBomb())
				{
					LevelManager.instance.destroyAnyway.Add(this);
				}
				if (switchItem != null)
				{
					if (switchItem.IsBomb())
					{
						LevelManager.instance.destroyAnyway.Add(switchItem);
					}
					CheckRainbowBomb(this, switchItem);
					CheckRainbowBomb(switchItem, this);
				}
				// Waits one physics step before matching, and skips FindMatches while a fall is
				// still running.
				yield return new WaitForFixedUpdate();
				if (!LevelManager.instance.FallingDownInWork)
				{
					LevelManager.instance.FindMatches();
				}
			}
			startTime = Time.time;
			distCovered = 0f;
			if (backMove)
			{
				AudioManager.PlaySound(SoundID.FAIL_MATCH);
			}
			// Runs only for a revert, animating both pieces back from the neighbour square to the
			// start.
			while (distCovered < 1f && backMove)
			{
				distCovered = (Time.time - startTime) * speed;
				SwitchItems(base.transform, switchItemTransform, neighborSquare.transform.position, startPos, distCovered, _locScale);
				yield return new WaitForFixedUpdate();
			}
			sprRenderer.sortingOrder = 2;
			if (backMove)
			{
				LevelManager.instance.DragBlocked = false;
			}
		}
		ResetDrag();
	}

	/// <summary>
	/// The first piece arcs up and toward the camera and grows by scaleCurve; the second arcs down
	/// and shrinks. Both scale from the first piece's original scale.
	/// </summary>
	private void SwitchItems(Transform first, Transform second, Vector3 startPos, Vector3 endPos, float distCovered, Vector3 _locScale)
	{
		Vector3 firstArc = new Vector3(0f, 2f, -10f);
		Vector3 secondArc = new Vector3(0f, -2f, 2f);
		first.position = Vector3.Lerp(startPos, endPos + firstArc * LevelManager.instance.scaleCurve.Evaluate(distCovered), distCovered);
		first.localScale = _locScale * (1f + LevelManager.instance.scaleCurve.Evaluate(distCovered));
		if (second != null)
		{
			second.transform.position = Vector3.Lerp(endPos, startPos + secondArc * LevelManager.instance.scaleCurve.Evaluate(distCovered), distCovered);
			second.transform.localScale = _locScale * (1f - LevelManager.instance.scaleCurve.Evaluate(distCovered));
		}
	}

	/// <summary>
	/// Called once for each order of the pair. A rainbow with a plain piece clears that colour, and
	/// two rainbows trigger DestroyDoubleBomb on this piece's column. A rainbow with any other
	/// special does nothing here, and ingredients always block the effect.
	/// </summary>
	public void CheckRainbowBomb(Item rainbowItem, Item otherItem)
	{
		if (rainbowItem.currentType == ItemsTypes.INGREDIENT || otherItem.currentType == ItemsTypes.INGREDIENT)
		{
			return;
		}
		if (rainbowItem.currentType == ItemsTypes.RAINBOW)
		{
			if (otherItem.currentType == ItemsTypes.NONE)
			{
				DestroyColor(otherItem.color);
			}
			else
			{
				if (otherItem.currentType != ItemsTypes.RAINBOW)
				{
					return;
				}
				LevelManager.instance.DestroyDoubleBomb(square.col);
			}
			LevelManager.instance.destroyAnyway.Add(rainbowItem);
		}
	}

	/// <summary>
	/// dir is the start position minus the square position, so a mostly horizontal swap gives a
	/// horizontal line piece.
	/// </summary>
	private void SetStrippedExtra(Vector3 dir)
	{
		moveDirection = dir;
		if (Math.Abs(dir.x) > Math.Abs(dir.y))
		{
			NextType = ItemsTypes.HORIZONTAL_STRIPPED;
		}
		else
		{
			NextType = ItemsTypes.VERTICAL_STRIPPED;
		}
	}

	/// <summary>
	/// Offsets the square position by -delta, pulls it 0.3 toward the camera, and clamps it between
	/// the four neighbouring squares' positions.
	/// </summary>
	private Vector3 GetDeltaPositionFromSquare(Square sq, Vector3 delta)
	{
		Vector3 result = sq.transform.position - delta + Vector3.back * 0.3f;
		result.x = Mathf.Clamp(result.x, sq.GetNeighborLeft(skipChecking: true).transform.position.x, sq.GetNeighborRight(skipChecking: true).transform.position.x);
		result.y = Mathf.Clamp(result.y, sq.GetNeighborBottom(skipChecking: true).transform.position.y, sq.GetNeighborTop(skipChecking: true).transform.position.y);
		return result;
	}

	public Vector3 GetMousePosition()
	{
		return LevelManager.instance.gameCamera.ScreenToWorldPoint(Input.mousePosition);
	}

	/// <summary>
	/// Appends the square to the fall path and moves the board link; the new square is linked
	/// before the old one is cleared, so this must be called while `square` is still the old
	/// square.
	/// </summary>
	public void ChangeSquareLink(Square _square)
	{
		nextSquares.Add(_square);
		_square.item = this;
		square.item = null;
		square = _square;
	}

	public Item GetLeftItem()
	{
		Square neighborLeft = square.GetNeighborLeft();
		if (neighborLeft != null && neighborLeft.item != null)
		{
			return neighborLeft.item;
		}
		return null;
	}

	public Item GetTopItem()
	{
		Square neighborTop = square.GetNeighborTop();
		if (neighborTop != null && neighborTop.item != null)
		{
			return neighborTop.item;
		}
		return null;
	}

	/// <summary>
	/// Applies NextType: sets the special colour marker, optionally replays the appear animation,
	/// swaps sprites, and commits the type. A NONE pending type changes nothing.
	/// </summary>
	public void ChangeType(bool appear = false)
	{
		if (NextType == ItemsTypes.HORIZONTAL_STRIPPED)
		{
			if (appear)
			{
				anim.Play("appear");
			}
			color = 666;
		}
		else if (NextType == ItemsTypes.VERTICAL_STRIPPED)
		{
			if (appear)
			{
				anim.Play("appear");
			}
			color = 666;
		}
		else if (NextType == ItemsTypes.BOMB)
		{
			if (appear)
			{
				anim.Play("appear");
			}
			color = 666;
		}
		else if (NextType == ItemsTypes.BOMB_CROSS)
		{
			if (appear)
			{
				anim.Play("appear");
			}
			color = 666;
		}
		else if (NextType == ItemsTypes.RAINBOW)
		{
			if (appear)
			{
				anim.Play("appear");
			}
			color = 555;
		}
		// Enum values 1 to 4 map to specialItems 0 to 3 and turn on the scaling effect; rainbow
		// uses sprite 4.
		int spriteIndex = (int)(NextType - 1);
		if (spriteIndex >= 0 && spriteIndex < 4)
		{
			sprRenderer.sprite = Data.consts.specialItems[spriteIndex];
			sprShadowRenderer.sprite = Data.consts.specialItemShadows[spriteIndex];
			SetScaling(value: true);
		}
		else if (NextType == ItemsTypes.RAINBOW)
		{
			sprRenderer.sprite = Data.consts.specialItems[4];
			sprShadowRenderer.sprite = Data.consts.specialItemShadows[4];
		}
		else if (NextType == ItemsTypes.INGREDIENT)
		{
			int ingredientIndex = 0;
			color = 1000 + ingredientIndex;
			currentType = ItemsTypes.INGREDIENT;
			sprRenderer.sprite = Data.consts.ingridients[ingredientIndex];
			sprShadowRenderer.sprite = Data.consts.ingridientShadows[ingredientIndex];
			base.name = "ingredient_" + color;
		}
		if (NextType != ItemsTypes.NONE)
		{
			currentType = NextType;
			NextType = ItemsTypes.NONE;
		}
	}

	/// <summary>
	/// Counts the piece toward a collection target and flies a copy of its sprite to the target
	/// icon while the target still needs items, counting those already in flight. It then plays
	/// effects and triggers the special's area clear. A piece with a pending special stays on the
	/// board, transformed, instead of being pooled.
	/// </summary>
	public void DestroyItem(bool showScore = false, string anim_name = "", bool explEffect = false, bool explosion = false)
	{
		if (destroying)
		{
			return;
		}
		destroying = true;
		anim.Stop();
		int targetIndex = LevelManager.instance.CheckCollectedTarget(base.gameObject);
		LevelManager.instance.PopupScore(LevelManager.instance.scoreForItem, base.transform.position, color);
		if (targetIndex >= 0 && LevelManager.instance.targetDataProgresses[targetIndex].CurCount + LevelManager.instance.targetDataProgresses[targetIndex].flyCount < LevelManager.instance.targetDataProgresses[targetIndex].collectCount)
		{
			GameObject obj = UnityEngine.Object.Instantiate(sprRenderer.gameObject, LevelManager.instance.GameField);
			AnimPic animPic = obj.AddComponent<AnimPic>();
			animPic.transform.localScale = sprRenderer.transform.lossyScale;
			animPic.transform.position = sprRenderer.transform.position;
			animPic.Target = animPic.transform;
			animPic.StartPos = base.transform.position;
			animPic.StartScale = base.transform.localScale;
			animPic.EndPos = LevelManager.instance.targetDataProgresses[targetIndex].param.image.transform.position;
			animPic.animTime = 0.8f;
			animPic.targetData = LevelManager.instance.targetDataProgresses[targetIndex];
			animPic.StartAnim();
		}
		GenerateDestroyEffects(explEffect);
		CheckForEffects(explosion);
		if (NextType == ItemsTypes.NONE)
		{
			ReleaseToPool();
			return;
		}
		// The piece stays alive as the new special, so the guard is lowered again for its later
		// destruction.
		ChangeType(appear: true);
		destroying = false;
	}

	/// <summary>
	/// Returns every field to the state a fresh piece from the pool expects. Sprites are made fully
	/// transparent so the reused piece stays invisible until its appear animation runs.
	/// </summary>
	private void SetToDefault()
	{
		LevelManager.instance.activeItems.Remove(this);
		if (square != null && square.item != null && this == square.item)
		{
			if (square.AnimItem == this)
			{
				square.AnimItem = null;
			}
			square.item = null;
			square = null;
		}
		sprRenderer.transform.localScale = Vector3.one;
		sprRenderer.color = new Color(1f, 1f, 1f, 0f);
		sprShadowRenderer.color = new Color(1f, 1f, 1f, 0f);
		sprRenderer.sortingOrder = 2;
		sprShadowRenderer.sortingOrder = 1;
		itemEffect.SetIsScaling(value: false);
		IsAnimStarted = false;
		IsActivated = false;
		introAnim = false;
		destroying = false;
		dragThis = false;
		switchItem = null;
		NextType = ItemsTypes.NONE;
		currentType = ItemsTypes.NONE;
		nextSquares.Clear();
		offsetVector = Vector3.zero;
		color = -1;
		DestroyAfterFalling = false;
		sprRenderer.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Pooling deactivates the GameObject instead of destroying it; the particles are not pooled
	/// and are destroyed.
	/// </summary>
	public void ReleaseToPool()
	{
		if (particles != null)
		{
			UnityEngine.Object.Destroy(particles);
			particles = null;
		}
		SetToDefault();
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Also damages the block on the piece's own square; without a square, no area effect runs.
	/// </summary>
	private void CheckForEffects(bool explosion = false)
	{
		if (hasBonusMove)
		{
			LevelManager.instance.Limit += 2;
		}
		if (square == null)
		{
			return;
		}
		square.DestroyBlock(explosion);
		if (currentType == ItemsTypes.HORIZONTAL_STRIPPED)
		{
			DestroyHorizontal();
		}
		else if (currentType == ItemsTypes.VERTICAL_STRIPPED)
		{
			DestroyVertical();
		}
		else if (currentType == ItemsTypes.BOMB)
		{
			DestroyBomb();
		}
		else if (currentType == ItemsTypes.BOMB_CROSS)
		{
			DestroyCross();
		}
	}

	/// <summary>
	/// Bombs add a firework removed after 1 s; other normal pieces add the optional replace effect
	/// for 0.3 s. Rainbows and ingredients only play the animation.
	/// </summary>
	private void GenerateDestroyEffects(bool explEffect, bool playAnim = true)
	{
		if (currentType == ItemsTypes.BOMB)
		{
			if (playAnim)
			{
				PlayDestroyAnimation("destroy");
			}
			UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.DESTROY_ITEM), base.transform.position, Quaternion.identity);
			GameObject firework = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effects/Firework"), base.transform.position, Quaternion.identity) as GameObject;
			UnityEngine.Object.Destroy(firework, 1f);
		}
		else if (currentType != ItemsTypes.INGREDIENT && currentType != ItemsTypes.RAINBOW)
		{
			if (playAnim)
			{
				PlayDestroyAnimation("destroy");
			}
			UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.DESTROY_ITEM), base.transform.position, Quaternion.identity);
			if (explEffect)
			{
				GameObject replaceEffect = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effects/Replace"), base.transform.position, Quaternion.identity) as GameObject;
				UnityEngine.Object.Destroy(replaceEffect, 0.3f);
			}
		}
		else if (playAnim)
		{
			PlayDestroyAnimation("destroy");
		}
	}

	public void DestroyHorizontal()
	{
		DestroyHorizontal(square);
	}

	/// <summary>
	/// Clears the whole row: rainbows and ingredients survive, and only their square's block is
	/// hit. It then nudges pieces up to 2 rows above and below, in columns up to 20 away, outward
	/// from the row.
	/// </summary>
	public static void DestroyHorizontal(Square s)
	{
		AudioManager.PlaySound(SoundID.BOMBLINE);
		UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.ROCKET_START), s.transform);
		UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.ROCKET_START), s.transform).transform.Rotate(180f, 0f, 0f);
		int row = s.row;
		foreach (Item item in LevelManager.instance.GetRow(row))
		{
			if (!(item == null))
			{
				if (item.currentType == ItemsTypes.RAINBOW || item.currentType == ItemsTypes.INGREDIENT)
				{
					item.square.DestroyBlock(explosion: true);
				}
				else
				{
					item.DestroyItem(showScore: true, "", explEffect: false, explosion: true);
				}
			}
		}
		foreach (Square rowSquaresObstacle in LevelManager.instance.GetRowSquaresObstacles(row))
		{
			if (rowSquaresObstacle != null)
			{
				rowSquaresObstacle.DestroyBlock(explosion: true);
			}
		}
		int reach = 2;
		float delayStep = 0.04f;
		float power = 0.15f;
		float duration = 0.35f;
		// The nudge spreads as a ripple: the delay is 0.04 s per column of distance, e.g. 0.2 s at
		// 5 columns. The push is 0.15 for the adjacent row and 0.0375 two rows away.
		for (int i = 0; i <= 20; i++)
		{
			for (int j = 1; j <= reach; j++)
			{
				Square square = LevelManager.instance.GetSquare(s.col + i, s.row + j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col + i, s.row), square, power, duration, i * delayStep);
				}
				square = LevelManager.instance.GetSquare(s.col - i, s.row + j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col - i, s.row), square, power, duration, i * delayStep);
				}
				square = LevelManager.instance.GetSquare(s.col + i, s.row - j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col + i, s.row), square, power, duration, i * delayStep);
				}
				square = LevelManager.instance.GetSquare(s.col - i, s.row - j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col - i, s.row), square, power, duration, i * delayStep);
				}
			}
		}
		// Sets how long the board waits before pieces fall into the cleared row.
		LevelManager.instance.FallingDelay = 0.45f;
	}

	public void DestroyVertical()
	{
		DestroyVertical(square);
	}

	/// <summary>
	/// The same as DestroyHorizontal with rows and columns swapped: clears the column and nudges
	/// pieces up to 2 columns to each side, rippling along the column.
	/// </summary>
	public static void DestroyVertical(Square s)
	{
		AudioManager.PlaySound(SoundID.BOMBLINE);
		UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.ROCKET_START), s.transform).transform.Rotate(0f, 90f, 0f);
		UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.ROCKET_START), s.transform).transform.Rotate(0f, -90f, 0f);
		int col = s.col;
		foreach (Item item in LevelManager.instance.GetColumn(col))
		{
			if (!(item == null))
			{
				if (item.currentType == ItemsTypes.RAINBOW || item.currentType == ItemsTypes.INGREDIENT)
				{
					item.square.DestroyBlock(explosion: true);
				}
				else
				{
					item.DestroyItem(showScore: true, "", explEffect: false, explosion: true);
				}
			}
		}
		foreach (Square columnSquaresObstacle in LevelManager.instance.GetColumnSquaresObstacles(col))
		{
			if (columnSquaresObstacle != null)
			{
				columnSquaresObstacle.DestroyBlock(explosion: true);
			}
		}
		int reach = 2;
		float delayStep = 0.04f;
		float power = 0.15f;
		float duration = 0.35f;
		for (int i = 0; i <= 20; i++)
		{
			for (int j = 1; j <= reach; j++)
			{
				Square square = LevelManager.instance.GetSquare(s.col + j, s.row + i);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col, s.row + i), square, power, duration, i * delayStep);
				}
				square = LevelManager.instance.GetSquare(s.col - j, s.row + i);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col, s.row + i), square, power, duration, i * delayStep);
				}
				square = LevelManager.instance.GetSquare(s.col + j, s.row - i);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col, s.row - i), square, power, duration, i * delayStep);
				}
				square = LevelManager.instance.GetSquare(s.col - j, s.row - i);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(LevelManager.instance.GetSquare(s.col, s.row - i), square, power, duration, i * delayStep);
				}
			}
		}
		LevelManager.instance.FallingDelay = 0.45f;
	}

	/// <summary>
	/// Runs the vertical clear before the horizontal one from the same square.
	/// </summary>
	public void DestroyCross()
	{
		DestroyVertical(square);
		DestroyHorizontal(square);
	}

	public void DestroyBomb()
	{
		UnityEngine.Object.Instantiate(ParticleManager.GetParticles(ParticleCases.ROMB_BOMB), square.transform);
		DestroyBomb(square);
	}

	/// <summary>
	/// Clears the items and obstacles returned by GetItemsRomb and GetSquaresRomb around s, then
	/// pushes every piece within 4 columns and 4 rows away from the centre.
	/// </summary>
	public static void DestroyBomb(Square s)
	{
		AudioManager.PlaySound(SoundID.BOMBROMB);
		foreach (Item item in LevelManager.instance.GetItemsRomb(s))
		{
			if (!(item == null))
			{
				if (item.currentType == ItemsTypes.RAINBOW || item.currentType == ItemsTypes.INGREDIENT)
				{
					item.square.DestroyBlock(explosion: true);
				}
				else
				{
					item.DestroyItem(showScore: true, "destroy_package", explEffect: false, explosion: true);
				}
			}
		}
		foreach (Square obstacle in LevelManager.instance.GetSquaresRomb(s))
		{
			if (obstacle != null)
			{
				obstacle.DestroyBlock(explosion: true);
			}
		}
		// Resets the centre piece's type to NONE before destroying it, so it does not set off its
		// own special effect again.
		if (s.item != null)
		{
			s.item.currentType = ItemsTypes.NONE;
			s.item.DestroyItem(showScore: true, "", explEffect: false, explosion: true);
		}
		int radius = 4;
		float power = 0.6f;
		float duration = 0.4f;
		// Offsets start immediately here, and the push of 0.6 falls off with squared distance,
		// e.g. 0.075 at distance (2,2).
		for (int i = 0; i <= radius; i++)
		{
			for (int j = 0; j <= radius; j++)
			{
				Square square = LevelManager.instance.GetSquare(s.col + i, s.row + j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(s, square, power, duration, 0f);
				}
				square = LevelManager.instance.GetSquare(s.col - i, s.row + j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(s, square, power, duration, 0f);
				}
				square = LevelManager.instance.GetSquare(s.col + i, s.row - j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(s, square, power, duration, 0f);
				}
				square = LevelManager.instance.GetSquare(s.col - i, s.row - j);
				if (square != null && square.item != null)
				{
					square.item.AddOffset(s, square, power, duration, 0f);
				}
			}
		}
		LevelManager.instance.FallingDelay = 0.3f;
	}

	/// <summary>
	/// Marks every object tagged "Item" that has the colour. Every such object must carry an Item
	/// component.
	/// </summary>
	public static void DestroyColor(int color)
	{
		// Only marks pieces in destroyAnyway; the actual destruction happens when those marks are
		// processed.
		foreach (GameObject itemObject in GameObject.FindGameObjectsWithTag("Item"))
		{
			Item item = itemObject.GetComponent<Item>();
			if (item.color == color)
			{
				LevelManager.instance.destroyAnyway.Add(item);
			}
		}
	}

	private void PlayDestroyAnimation(string anim_name)
	{
		anim.Play(anim_name);
	}

	/// <summary>
	/// Unlinks the square before pooling, so SetToDefault keeps the square reference.
	/// </summary>
	public void SmoothDestroy()
	{
		square.item = null;
		ReleaseToPool();
	}

	/// <summary>
	/// Tapping a line or bomb piece spends a move like a swap, explodes it, and rescans the board.
	/// Any other type returns false.
	/// </summary>
	public bool ActivateSpecialItem()
	{
		if (IsBomb())
		{
			LevelManager.instance.DragBlocked = true;
			if (LevelManager.instance.limitType == LimitType.Moves)
			{
				LevelManager.instance.Limit--;
				if (LevelManager.instance.curLevel.HasTutorStep())
				{
					LevelManager.instance.curLevel.NextTutorStep();
				}
			}
			DestroyItem(showScore: true, "", explEffect: false, explosion: true);
			LevelManager.instance.FindMatches();
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when one piece is a line or bomb piece and the other is not a rainbow, or when one is a
	/// plain piece and the other a rainbow. Two rainbows, or a rainbow with a line or bomb piece,
	/// give false.
	/// </summary>
	public bool IsMatchWithSpecial(Item thisItem, Item otherItem)
	{
		if ((!thisItem.IsBomb() || otherItem.currentType == ItemsTypes.RAINBOW) && (!otherItem.IsBomb() || thisItem.currentType == ItemsTypes.RAINBOW) && (thisItem.currentType != ItemsTypes.NONE || otherItem.currentType != ItemsTypes.RAINBOW))
		{
			return otherItem.currentType == ItemsTypes.NONE && thisItem.currentType == ItemsTypes.RAINBOW;
		}
		return true;
	}

	/// <summary>
	/// "Bomb" here covers all four area types: BOMB, BOMB_CROSS and both line pieces.
	/// </summary>
	public bool IsBomb()
	{
		if (currentType != ItemsTypes.BOMB && currentType != ItemsTypes.BOMB_CROSS && currentType != ItemsTypes.HORIZONTAL_STRIPPED && currentType != ItemsTypes.VERTICAL_STRIPPED)
		{
			return false;
		}
		return true;
	}
}
