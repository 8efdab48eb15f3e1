using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BaseObj : MonoBehaviourEx {
	[HideInInspector]
	public int column,row;

	public const int BLOCK_1			= 1;//полки
	public const int BLOCK_8			= 8;//шляпы
	public const int BLOCK_9			= 9;//книги


	public const int BOMB				= 10;//взрывы
	public const int CHAIN_LIGHT		= 11;//молнии
	public const int ROCKET				= 12;//ракеты
	public const int DYNAMITE			= 13;//динамит
	public const int RAINBOW			= 14;//радуги

	public const int STONE				= 15;//камень
	public const int CHEST				= 16;//сундук
	public const int METAL_BLOCK		= 17;//металл

	public const int DOOR					= 18;//просто дверь
	public const int DOOR_CLOSED_WITH_KEY_1	= 19;//дверь закрытая предметом
	public const int DOOR_CLOSED_WITH_KEY_2	= 70;//дверь закрытая предметом
	public const int DOOR_CLOSED_WITH_KEY_3	= 71;//дверь закрытая предметом
	public const int DOOR_CLOSED_WITH_GEMS	= 20;
	public const int DOOR_CLOSED_WITH_MAP	= 21;

	public const int ITEM_KEY_1				= 22;//предмет - ключ	
	public const int ITEM_KEY_2				= 72;//предмет - ключ1
	public const int ITEM_KEY_3				= 73;//предмет - ключ2
	public const int ITEM_KEY_GOLD			= 125;//предмет - ключ	
	public const int HOLE_1					= 259;//дыра (назначение - спрятать предмет)
	public const int HOLE_2					= 260;//дыра (назначение - спрятать предмет)
	public const int HOLE_3					= 261;//дыра (назначение - спрятать предмет)
	public const int ITEM_MAP				= 23;//предмет - карта

	public const int BLOCK_FROZEN_1		= 35;
	public const int BLOCK_FROZEN_9		= 43;

	public const int BLOCK_ICE_1		= 165;//лед
	public const int BLOCK_ICE_9		= 173;

	public const int BLOCK_DOUBLE_FROZEN_1		= 44;//двойной лед
	public const int BLOCK_DOUBLE_FROZEN_9		= 52;

	public const int ITEM_COIN			= 63;//монетка	
	public const int ITEM_JEVEL			= 66;//драгоценный камень

	public const int HOLE				= 126;//яма - простой блок в который вливается
	public const int ITEM_FRUITS		= 131;//фрукт
	public const int ARTEFACT			= 144;//артефакт
	/// <summary>
	/// Block object types as the level map codes them: artefacts 1 to 15 are codes 144 to 158.
	/// </summary>
	public enum OBJECT_TYPES { ARTIFACT_1 = ARTEFACT, ARTIFACT_15 = ARTEFACT + 14 }

	public const int CHARACTER_NEXUS_SPAWN	= 247;//вагоны
	public const int CHARACTER_SCARECROW	= 248;//пугало
	public const int CHARACTER_HARE_POSTMAN	= 249;//заяц почтальон
	public const int CHARACTER_NEXUS		= 250;//мудрец
	public const int CHARACTER_HARE			= 251;//заяц
	public const int CHARACTER_GOBLIN_MAG	= 252;//гоб маг
	public const int CHARACTER_WOOD			= 253;//лес
	public const int CHARACTER_GOBLIN		= 254;//гоб
	public const int CHARACTER_HERO			= 255;//герой
	public const int CHARACTER_HARE_SUPER	= 256;//заяц


	public const int CHARACTER_NEXUS_SPAWN_2	= 246;//вагоны 2

	public const float back_tiles_pos_y		= 0;
	public const float flowers_pos_y			= 0;
	public const float first_level_block_pos_y = 0;
	public const float second_level_block_pos_y= 25;
	public const float third_level_block_pos_y = 50;

	public const int CHARACTER_FAIRY		= 999;//фея

	public bool block_in_hole			= false;//застревание в норе: если имеется true, то значит блок под предметом
												//во время отьезда и приезда льда  не будет появлятся на уровне


	public enum MAGIC {M_NONE, M_LIGHTNING_BOLT, M_BOMB, M_EARTHQUAKE, M_CREATE_BACK_TILE, M_TELEPORT_HERO,
	M_IMPULS, M_CLONE, M_GIFT}

	/// <summary>
	/// The cell and position conversions read these, so they must match the current level before
	/// any conversion runs.
	/// </summary>
	public static int level_size_x = 10; //уменшаем если уровень маленький
	public static int level_size_y = 10;

	public bool dont_play_deselect = false; //не играть звук дэселект


	public virtual void SetDeselectState(){}

	//Импульс головомойки. нельзя переименовывать, так как вызывается из плагина головомойки
	public virtual void Impuls(int _column, int _row){}
	//устанавливает позицию объекта по мировой системе координат
	public virtual void SetPosition(Vector3 _pos)
	{
		transform.position = _pos;
	}
	
	public struct POINT{
		public int column, row;
		public POINT(int _column, int _row)
		{
			column = _column; row = _row;
		}
	}//поинт

	//конвертирует структуру колонки ряда в мировую систему координат
	public Vector3 ConvertPointToVector(POINT _point)
	{
		return ConvertPointToVector(_point.column, _point.row);
	}
	//конвертирует переменные колонки ряда в мировую систему координат
	public Vector3 ConvertPointToVector(int _column, int _row)
	{
		return new Vector3(CalcPosX(_column), 0, CalcPosY(_row));
	}

	//можно выделить или нет
	public bool CanSelect(int type)
	{
		// Doors, fixed obstacles and collectable items cannot be selected. Every other type,
		// including unknown ones, can be.
		if(IsDoorBlock(type) || type == ARTEFACT || type == METAL_BLOCK || type == CHEST || type == STONE ||
			type == ITEM_KEY_1 || type == ITEM_KEY_2 || type == ITEM_KEY_3 ||
		   type == ITEM_MAP || type == ITEM_COIN || type == ITEM_JEVEL)
			return false;
			
		return true;
	}

	//блок не является препятствием для героя
	public bool BlockTransparentForHero(int type)
	{
		// Items the hero can walk onto. ITEM_KEY_GOLD is not in this list.
		if(type == ITEM_KEY_1 || type == ITEM_KEY_2 || type == ITEM_KEY_3 ||
		   type == ITEM_MAP || type == ITEM_COIN || type == ITEM_JEVEL) return true;

		return false;
	}
		

	//calculate direction angle depends on pos_target
	public static float DirectionAngle(Vector3 _pos_source, Vector3 _pos_target)
	{
		_pos_target = _pos_target - _pos_source;
		_pos_target.Normalize();

		Vector3 v1 = new Vector3(10, 0, 10);
		v1.Normalize();

		Vector3 v2 = new Vector3(-10, 0, 10);
		v2.Normalize();

		// Angles are measured against the two diagonals of the XZ plane. b decides which half-turn
		// the target lies in.
		float a = Vector3.Angle(v1, _pos_target);
		float b = Vector3.Angle(v2, _pos_target);

		if(b<90)
		{a = 360 - a;}

		a = 360 - a;

		// This only happens when the target lies exactly along v1, so the result stays within 0 up
		// to but not including 360.
		if(a>=360){a = 360-a;}

		return a;
	}
		

	



	//shortcuts for different blocks
	public bool BlockCanExplode(int type)
	{
		// Doors 18 to 20 are covered by the range. Key doors 70 and 71 and the map door 21 sit
		// outside it, so they are listed on their own.
		if (type==10000 || type==STONE || type==METAL_BLOCK || (type>=DOOR && type<=DOOR_CLOSED_WITH_GEMS)
		    || type==ITEM_KEY_1 || type==ITEM_KEY_2 || type==ITEM_KEY_3 || 
		    type==ARTEFACT || type==ITEM_MAP || type==ITEM_COIN || type==ITEM_JEVEL 
		    || type==DOOR_CLOSED_WITH_KEY_2 || type==DOOR_CLOSED_WITH_KEY_3 || type==DOOR_CLOSED_WITH_MAP)
			return false;

		return true;
	}

	//этот блок можно взять в руки (кушать)
	public static bool BlockCanTake(int type)
	{
		if(type==ITEM_COIN || type==ITEM_JEVEL || type==ITEM_KEY_1 || 
		   type==ITEM_KEY_2 || type==ITEM_KEY_3 || type==ITEM_MAP)
		  return true;

		return false;
	}

	public bool IsBonusBlock(int type)
	{
		// Relies on the bonus constants staying consecutive, 10 to 14.
		if(type >= BOMB && type <= RAINBOW)
			return true;

		return false;
	}

	public bool IsIceBlock(int type)
	{
		// Covers types 159 to 165, not the BLOCK_ICE_1 to BLOCK_ICE_9 span.
		if(type >= (BLOCK_ICE_1 - 6) && type <= BLOCK_ICE_1)
			return true;

		return false;
	}

	public static bool IsDoorBlock(int type)
	{
		if(type == DOOR || type == DOOR_CLOSED_WITH_KEY_1 || type == DOOR_CLOSED_WITH_KEY_2 ||
		   type == DOOR_CLOSED_WITH_KEY_3 || type == DOOR_CLOSED_WITH_MAP || type == DOOR_CLOSED_WITH_GEMS)
			return true;

		return false;
	}

	public bool IsClosedDoorBlock(int type)
	{
		if( type == DOOR_CLOSED_WITH_KEY_1 || type == DOOR_CLOSED_WITH_KEY_2 || 
		   type == DOOR_CLOSED_WITH_KEY_3 || type == DOOR_CLOSED_WITH_MAP || type == DOOR_CLOSED_WITH_GEMS)
			return true;

		return false;
	}

	public static bool IsArtefact(int type)
	{
		if(type == ARTEFACT)
			return true;

		return false;
	}

	public bool IsCharacter(int type)
	{
		// Covers 246 to 255. CHARACTER_HARE_SUPER (256) and CHARACTER_FAIRY (999) are not counted
		// as characters.
		if(type >= CHARACTER_NEXUS_SPAWN_2 && type <= CHARACTER_HERO)
			return true;
			
		return false;
	}


	

	public POINT GetPoint()
	{
		// Both fields are assigned before use, so the struct needs no constructor call.
		POINT _point;
		_point.column = column;
		_point.row = row;
		
		return _point;
	}

	public void SetPoint(POINT new_pos)
	{
		column = new_pos.column;
		row = new_pos.row;
	}

	public bool CompareWithPoint(POINT another_point)
	{
		if(another_point.column == column && another_point.row == row)
			return true;
						   	
		return false;
	}
	
	public static int CalcColumn(float pos_x)
	{
		// Inverse of CalcPosX, truncated toward zero. With level_size_x 10, x 44 gives
		// (44-28+150)/30 = 5.53, so column 5. Positions just left of the grid also give 0.
		float a = (pos_x - 28 + level_size_x*15)/30;

		return (int)a;
	}
	
	public static int CalcRow(float pos_y)
	{
		// Inverse of CalcPosY. With level_size_y 10, y -121 gives (-121-13+150)/30 = 0.53, so row
		// 0.
		float a = (pos_y - 13 + level_size_y*15)/30;

		return (int)a;
	}

	public static float CalcPosX(int column)
	{
		// Cell spacing is 30 units with the grid centred on level_size_x. With level_size_x 10,
		// column 0 gives -106 and column 5 gives 44.
		float a = (column - (level_size_x*0.5f)) * 30 + 44;
		return a;
	}
	
	public static float CalcPosY(int row)
	{
		// With level_size_y 10, row 0 gives -121 and row 5 gives 29.
		float a = (row - (level_size_y*0.5f)) * 30 + 29;
		return a;
	}

	public static IEnumerator WaitAndPlaySound(float _time, string _sound_name, Vector3 _pos, 
	                                           Transform _parent = null){
		// Waits in scaled game time, so a zero time scale holds the sound back.
		yield return new WaitForSeconds(_time);
		Level.sound_control.PlaySound(_sound_name, _pos, _parent);
	}
	public static IEnumerator WaitAndPlaySound(float _time, string _sound_name, Vector3 _pos, 
	                                           Transform _parent, bool _debug){
		yield return new WaitForSeconds(_time);
		Level.sound_control.PlaySound(_sound_name, _pos, _parent);
		// Same as the overload above, and also logs the sound name when _debug is set.
		if(_debug){Debug.Log("play sound " + _sound_name);}
	}
}//BaseObj
