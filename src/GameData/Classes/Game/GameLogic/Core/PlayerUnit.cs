/*
 * Magic kinds run 1 to 5, with None at 0 and CategoryLast at 6.
 */
using UnityEngine;

public enum WQMagicType{
	eWQMagicTypeNone = 0,
	eWQMagicTypeOffensive,
	eWQMagicTypeDefensive,
	eWQMagicTypeBlessed,
	eWQMagicTypeWinds,
	eWQMagicTypeFaith,
	eWQMagicTypeCategoryLast
}
