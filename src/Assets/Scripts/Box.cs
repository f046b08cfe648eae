/*
 * Declares sixteen box kinds and an interface whose implementers describe a level as a single
 * string.
 */
using UnityEngine;

enum BoxType {
	kBoxType1,
	kBoxType2,
	kBoxType3,
	kBoxType4,
	kBoxType5,
	kBoxType6,
	kBoxType7,
	kBoxType8,
	kBoxType9,
	kBoxType10,
	kBoxType11,
	kBoxType12,
	kBoxType13,
	kBoxType14,
	kBoxType15,
	kBoxType16,
}

public interface LevelInfo {
	string GetAsString();
}
