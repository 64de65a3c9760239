/*
 * A display row of name, value and units for one setting; each constructor builds the value text,
 * putting the units after the number.
 */
using System;

namespace SELNOVIA.Controller.MMC100

{
    public class ucMMCAttribute
    {
     private string _Name;
     private string _Value;
     private string _Units;

     public string Name

    {
        get
        {
            return this._Name;

        }
        set
        {
            this._Name = value;
        }
    }

     public string Value

    {
        get
        {
            return this._Value;

        }
        set
        {
            this._Value = value;
        }
    }

     public string Units

    {
        get
        {
            return this._Units;

        }
        set
        {
            this._Units = value;
        }
    }

     public ucMMCAttribute(string name, string val, string units)
     {
         this._Name = name;
         // Value already includes the units: the name with "5" and "mm" gives "5 mm", and null
         // units leave only a trailing space.
         this._Value = val + " " + units;
         this._Units = units;
     }

     public ucMMCAttribute(string name, Boolean val, string units)
     {
         this._Name = name;
         this._Units = units;

         // The Boolean form leaves the units out of Value, which is just "True" or "False".
         if (val) this._Value = "True";
         else this._Value = "False";

     }


     public ucMMCAttribute(string name, float val, string units)
     {
         this._Name = name;
         // float.ToString uses the current culture, so 2.5 can appear as "2,5 mm" on some systems.
         this._Value = val.ToString() + " " + units;
         this._Units = units;
     }

     public ucMMCAttribute(string name, double val, string units)
     {
         this._Name = name;
         this._Value = val.ToString() + " " + units;
         this._Units = units;
     }

     public ucMMCAttribute(string name, int val, string units)
     {
         this._Name = name;
         this._Value = val.ToString() + " " + units;
         this._Units = units;
     }

    }
}
