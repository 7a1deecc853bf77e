/*
 * Droppable board cell at row/col that tracks up to two equipment sprites occupying it and colors
 * itself from that state. bError overrides all other colors, and bEdge turns the occupied colors
 * into the warning color. reset(), setAsOccupied() and setAsNotOccupied() each finish by calling
 * initColor().
 */
using UnityEngine;

public class Grid : Droppable {
	public int row;
	public int col;
	public bool bEdge;
	public bool bError;

	public EquipmentSprite occupiedEQ;
	public EquipmentSprite occupiedEQ2;

	public Color warningColor = Color.yellow;
	public Color errorColor = Color.red;

	public override string ToString ()
	{
		return string.Format ("[Grid: ("+row+","+col+")]");
	}

	public void reset()
	{
		bEdge = false;
		occupiedEQ = null;
		occupiedEQ2 = null;
		initColor();
	}

	/// <summary>
	/// Sets only the first slot and clears the edge flag; occupiedEQ2 is left unchanged.
	/// </summary>
	public void setAsOccupied(EquipmentSprite eq)
	{
		occupiedEQ = eq;
		bEdge = false;
		initColor();
	}

	/// <summary>
	/// On a non-edge cell the second occupant is cleared as well, while an edge cell keeps
	/// occupiedEQ2.
	/// </summary>
	public void setAsNotOccupied()
	{
		occupiedEQ = null;
		if(!bEdge){
			occupiedEQ2 = null;
		}
		bEdge = false;
		initColor();
	}

	// check whether this grid is occupied
	public bool isOccupied(EquipmentSprite exclusiveEQ = null)
	{
		if(exclusiveEQ == null){
			return (occupiedEQ != null || occupiedEQ2 != null);
		}
		else{
			return (occupiedEQ != null && occupiedEQ != exclusiveEQ || occupiedEQ2 != null && occupiedEQ2 != exclusiveEQ);
		}
	}

	/// <summary>
	/// Order of checks: error color first, then both slots filled (warning if edge, otherwise
	/// orange), then one slot filled (warning if edge, otherwise changeColor()), and otherwise
	/// restoreColor().
	/// </summary>
	public void initColor()
	{
		if(bError){
			changeColorAsError();
		}
		else if(occupiedEQ != null && occupiedEQ2 != null)
		{
			if(bEdge)
			{
				changeColorAsWarning();
			}
			else{
				Utils.setColor(gameObject, MyColor.orange);
			}
		}
		else if(occupiedEQ != null || occupiedEQ2 != null)
		{
			if(bEdge)
			{
				changeColorAsWarning();
			}
			else{
				changeColor();
			}
		}
		else{
			restoreColor();
		}
	}

	private void changeColorAsWarning()
	{		
		Utils.setColor(gameObject, warningColor);
	}

	private void changeColorAsError()
	{
		Utils.setColor(gameObject, errorColor);
	}
}
