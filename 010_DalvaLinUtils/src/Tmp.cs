namespace DalvaLin.Utils { }
