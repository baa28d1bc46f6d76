/*
 * Holds the game's save state as plain serializable fields. These cover player and mission
 * progress, tutorial flags, seed and fertilizer stock, cars, trailers, fields, winery stock and a
 * fog-of-war byte array. Unity's Vector3 and Quaternion values are stored through two float-only
 * structs that copy values in and rebuild them, and car positions and rotations are kept in arrays
 * of those structs. PlayerCar guards its load so it can't be set above its limit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GameData {
	public int currentCar;
	public int playerLevel;
	public int missionLevel;
	public int highestLevel;

	public int steeringType;

	public int tutorialCompleted;
	public int tutorialCompletedLogging;
	public int tutorialCompletedTow;

	public int menuSteeringChoose;

	//семена и удобрения
	public int seeds;
	public int maxSeeds;
	public int fertilizer;
	public int maxFertilizer;


	public PlayerCar[] cars;
	public PlayerTrailer[] trailers;

	public List<FieldInformation> fields;

	public Vector3Serializer[] carPositions;
	public QuaternionSerializer[] carRotations;

	public byte[] fogOfWar;

	public WineryInfo wineryInfo;

	public bool sugarInTrailer;
	public bool fertilizerInTrailer;
}

[Serializable]
public class WineryInfo {
	public int grapeBoxesCount;
	public int sugarBoxesCount;
	public int wineBottles;
}

[Serializable]
public struct Vector3Serializer {
	public float x;
	public float y;
	public float z;

	public Vector3Serializer (Vector3 v3) {
		x = v3.x;
		y = v3.y;
		z = v3.z;
	}

	/// <summary>
	/// Overwrites this value in place. Called on an element of carPositions, the array slot itself
	/// changes; called on a copy held in a local, only the copy changes.
	/// </summary>
	public void Fill(Vector3 v3) {
		x = v3.x;
		y = v3.y;
		z = v3.z;
	}

	/// <summary>
	/// Builds a new Vector3 on each read, so editing the result never alters the stored floats.
	/// </summary>
	public Vector3 V3 {
		get { return new Vector3(x, y, z);}
	}
}

[Serializable]
public struct QuaternionSerializer {
	public float x;
	public float y;
	public float z;
	public float w;

	public QuaternionSerializer(Quaternion q) {
		x = q.x;
		y = q.y;
		z = q.z;
		w = q.w;
	}

	public void Fill(Quaternion q) {
		x = q.x;
		y = q.y;
		z = q.z;
		w = q.w;
	}

	public Quaternion Q {
		get { return new Quaternion(x, y, z, w);}
	}
}

[Serializable]
public class PlayerCar {
	public CarType type;
	public int engineUpgrade;
	public int brakeUpgrade;
	public int steerUpgrade;
	public float tankVolume;
	public float MAXTANKVOLUME;
	public float durability;
	public float MAXDURABILITY;
	private int _capacity;
	private int _maxCapacity;

	public int Capacity {
		get { return _capacity;}
		// Values above _maxCapacity are silently dropped: with MaxCapacity 10, setting 12 keeps
		// the old load. Lowering MaxCapacity later does not trim a load already set.
		set { if (value <= _maxCapacity) {
				_capacity = value;
			}
		}
	}

	public int MaxCapacity {
		get { return _maxCapacity;}
		set { _maxCapacity = value;}
	}

	public int price;
	public bool bought;
	public bool current;

	/// <summary>
	/// A new car starts empty, with all three upgrades at 1, tank and durability limits of 100, and
	/// not current.
	/// </summary>
	public PlayerCar(CarType type,
									 int price,
								   bool bought = false,
									 float tankVolume = 100f,
									 float durability = 100f, 
									 int maxCapacity = 0) {
		this.type = type;
		this.price = price;
		this.bought = bought;

		this.tankVolume = tankVolume;
		MAXTANKVOLUME = 100f;

		this.durability = durability;
		MAXDURABILITY = 100f;

		_capacity = 0;
		_maxCapacity = maxCapacity;

		engineUpgrade = 1;
		brakeUpgrade = 1;
		steerUpgrade = 1;

		current = false;
	}
}
