UPDATE JobDescriptions SET Name = '{0}', Description = '{1}' WHERE ID = {2};
