/*
 * A UIView that stores a picker delegate and data source; both of its query methods throw an
 * exception when called.
 */
using UnityEngine;
using System;

public class UIPickerView : UIView
{
    public UIPickerViewDelegate delegateVar;
    public UIPickerViewDataSource dataSource;

    public UIPickerView()
    {
        
    }


    public void reloadAllComponents()
    {
        throw new Exception();
    }

    public int selectedRowInComponent(int componentIndex)
    {
        throw new Exception();
    }


}
