UPDATE Company SET Name = '{0}' WHERE ID = {1};
