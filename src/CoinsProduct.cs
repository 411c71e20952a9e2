/*
 * Plain data record with id, title, cost text and two coin counts; buyCount returns specialCount
 * while isSpecial is set, otherwise count.
 */
using UnityEngine;
using System;

public class CoinsProduct {

	public string cost = string.Empty;
	public string id;
	public string title;
	public int count;
	public int specialCount;
	public DateTime endTime;
	public bool isSpecial = false;

	public int buyCount { get { return isSpecial ? specialCount : count; } }

	public CoinsProduct (string id_, string title_, int count_) {
		id = id_;
		title = title_;
		count = count_;
	}
}
